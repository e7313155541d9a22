using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Workstation.Model.DTO.Rest.Dataset
{
    /// <summary>
    /// Represents the root element (an SQL IN filter node) of the rules object tree.
    /// </summary>
    public class RowLevelFilterRootDTO
    {
        /// <summary>
        /// Default root values the server expects for an SQL IN rule tree; change them only
        /// together with the server contract.
        /// </summary>
        private const int DEFAULT_FILTER_NODE_TYPE = 4;
        private const int DEFAULT_FUNCTION_TYPE = 19;
        private const int DEFAULT_EXPRESSION_TYPE = 14;

        /// <summary>
        /// Shared single instance, so any caller that mutates it changes the default for every
        /// later user.
        /// </summary>
        public static RowLevelFilterRootDTO Default { get; } = new RowLevelFilterRootDTO
        {
            NodeType = DEFAULT_FILTER_NODE_TYPE,
            FunctionType = DEFAULT_FUNCTION_TYPE,
            ExpressionType = DEFAULT_EXPRESSION_TYPE
        };

        /// <summary>
        /// Kept before the node tree because the server requires all scalar properties to come
        /// first.
        /// </summary>
        [JsonProperty("nodeType")]
        public int NodeType { get; set; }

        /// <summary>
        /// Unknown/undocumented expression type of the token. Server provides and expects a value of 14.
        /// This value determines that the tree is used for SQL IN.
        /// </summary>
        [JsonProperty("expressionType")]
        public int ExpressionType { get; set; }

        /// <summary>
        /// Paired with ExpressionType and NodeType; the three together mark the root as an IN
        /// filter.
        /// </summary>
        [JsonProperty("functionType")]
        public int FunctionType { get; set; }

        /// <summary>
        /// This property represents a RowLevelFilterExpressionNodeDTO tree which is deserialized
        /// separately due to the rules used by the server side to parse the root object.
        /// General notes:
        /// * All properties EXCEPT ExpressionNodes need to be serialized in the FIRST place
        /// * ExpressionNodes need to be serialized in the end of the resulting json string
        ///   in order for the filtering rules to work.
        /// * This behavior was discovered experimentally.
        /// </summary>
        [JsonIgnore]
        public string ExpressionNodes { get; set; }

        /// <summary>
        /// Catches unmapped JSON members, including "nodes", so the tree can be kept as raw text
        /// after deserialization.
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> _additionalData;

        /// <returns>True if no data is present, False otherwise.</returns>
        public bool IsEmpty() => string.IsNullOrEmpty(ExpressionNodes) || ExpressionNodes == "[]";

        /// <summary>
        /// Deserializes the response to a usable object, taking into account filtering rules' specifics on server side.
        /// </summary>
        /// <param name="context">The streaming context user.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // A response without "nodes" leaves ExpressionNodes unchanged, which IsEmpty then
            // reports as empty.
            if (_additionalData?.ContainsKey("nodes") ?? false) {
                // Keeps the node tree as a JSON string so it can be written last, after the other
                // properties.
                ExpressionNodes = _additionalData["nodes"]?.ToString();
            }
        }
    }
}
