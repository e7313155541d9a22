/*
 * Holds an owner's id and name, plus quota sizes kept as strings for a project or for a user.
 */
namespace Workstation.Model.DTO
{
	public class OwnerDTO : IOwner
	{
		public string Id
		{
			get;set;
		}

		public string Name
		{
			get;set;
		}

	}

	public class ProjectQuotaDTO
	{
		public string Size { get;set;}
	}

	public class UserQuotaDTO
	{
		public string Size { get;set; }

		public OwnerDTO User { get;set; }
	}
}
