using System;
using System.Globalization;
using System.Text;

namespace Workstation.Model.Utils
{
    /// <summary>
    /// Base of the text templates: TransformText writes the pieces into GenerationEnvironment and
    /// returns its text, so each template instance produces one text.
    /// </summary>
    public class TextTemplateBase
    {
        private StringBuilder _generationEnvironment;

        protected StringBuilder GenerationEnvironment => _generationEnvironment ?? (_generationEnvironment = new StringBuilder());

        protected ToStringInstanceHelper ToStringHelper { get; } = new ToStringInstanceHelper();

        public void Write(string textToAppend)
        {
            GenerationEnvironment.Append(textToAppend);
        }

        /// <summary>
        /// Values are written with the invariant culture; null gives an empty text.
        /// </summary>
        public class ToStringInstanceHelper
        {
            public string ToStringWithCulture(object objectToConvert)
            {
                return Convert.ToString(objectToConvert, CultureInfo.InvariantCulture);
            }
        }
    }
}
