// Stand-in for the companion editor component: the answer the program gives to the component's callbacks.
namespace Workstation_Integration
{
    public class WorkstationResponse
    {
        public WorkstationResponse(string response)
        {
            Response = response;
            IsSuccess = true;
        }

        public WorkstationResponse(uint errorCode)
        {
            Response = errorCode.ToString();
            Code = unchecked((int)errorCode);
            IsSuccess = false;
        }

        public string Response { get; set; }

        public bool IsSuccess { get; set; }

        public int Code { get; set; }
    }
}
