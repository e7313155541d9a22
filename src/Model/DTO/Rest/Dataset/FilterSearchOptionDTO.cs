/*
 * Builds filter search options from a string-keyed dictionary. Values for seven known keys are
 * copied, as strings except for the bool CanUseRESTAPI, and any other key is ignored. Offset is
 * kept as received, and AdjustedOffset changes it into the 1-based form sent onward.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Workstation.Utils;

namespace Workstation.Model.DTO.Rest.Dataset
{
    public class FilterSearchOptionDTO
    {
        private const string ATTRIBUTEID_KEY = "attributeID";
        private const string SEARCHPATTERN_KEY = "searchPattern";
        private const string OFFSET_KEY = "offset";
        private const string LIMIT_KEY = "limit";
        private const string EXPRESSIONXML_KEY = "expressionXML";
        private const string USERESTAPI_KEY = "useRestAPI";
        private const string BROWSEFLAGS_KEY = "browseFlags";

        public FilterSearchOptionDTO(IDictionary<String, object> optionDictionary)
        {
            // With a null dictionary every string property stays null and CanUseRESTAPI stays
            // false.
            if(optionDictionary != null) {
                optionDictionary.ForEach(opt => {
                    // A switch on a string matches exactly and is case-sensitive, so "AttributeID"
                    // would fall to the default and be ignored.
                    switch (opt.Key)
                    {
                        case ATTRIBUTEID_KEY:
                            this.AttributeId = opt.Value.ToString();
                            break;
                        case SEARCHPATTERN_KEY:
                            this.SearchPattern = opt.Value.ToString();
                            break;
                        case OFFSET_KEY:
                            this.Offset= opt.Value.ToString();
                            break;
                        case LIMIT_KEY:
                            this.Limit = opt.Value.ToString();
                            break;
                        case EXPRESSIONXML_KEY:
                            this.ExpressionXML = opt.Value.ToString();
                            break;
                        case USERESTAPI_KEY:
                            // This is a direct unboxing cast, so the value must be a boxed bool; a
                            // string such as "true" throws InvalidCastException.
                            this.CanUseRESTAPI = (bool) opt.Value;
                            break;
                        case BROWSEFLAGS_KEY:
                            this.BrowseFlags = opt.Value.ToString();
                            break;
                        default:
                            break;
                    }

                });
            }
        }

        public string AttributeId { get; set; }

        public string SearchPattern { get; set; }

        public string Offset { get; set; }
        public string AdjustedOffset
        {
            get
            {
                int numOffset = 0;
                // If parsing fails, numOffset is 0, so a null or non-numeric Offset gives "1";
                // e.g. "20" gives "21".
                int.TryParse(Offset, out numOffset);
                // Offset from UI is 0-based, REST API expects 1 based
                return (++numOffset).ToString();
            }
        }
        public string Limit { get; set; }

        public string ExpressionXML { get; set; }

        public bool CanUseRESTAPI { get; set; }

        public string BrowseFlags { get; set; }
    }
}
