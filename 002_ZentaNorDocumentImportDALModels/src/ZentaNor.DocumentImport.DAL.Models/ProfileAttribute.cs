/*
 * Profile attribute attached to an import session. It holds single and list forms of value and
 * description, plus string forms of each, a date value, and settings such as type, maximum length,
 * forced uppercase, defaulting to the current date and whether it is sent to the server. Values
 * and Descriptions start null until assigned.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.DocumentImport.DAL.Models
{
    public class ProfileAttribute
    {
        public int Id { get; set; }
        public string Value { get; set; }
        public List<string> Values { get; set; }
        public DateTime DateValue { get; set; }
        public string Description { get; set; }
        public List<string> Descriptions { get; set; }
        public bool AppendLocalPath { get; set; }

        public string ValueString { get; set; }
        public string DescriptionString { get; set; }
        public string Name { get; set; }
        public bool SendToServer { get; set; }
        public int Type { get; set; }
        public bool DefaultToCurrentDate { get; set; }
        public int MaxLength { get; set; }
        public bool ForceUppercase { get; set; }
    }
}
