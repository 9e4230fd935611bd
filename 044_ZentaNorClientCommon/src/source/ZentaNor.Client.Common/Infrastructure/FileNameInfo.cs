/*
 * Abstract data-contract base whose Name and Extension serialize, while FileName only joins them
 * with a dot; an empty Extension still leaves a trailing dot.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    using System.Runtime.Serialization;

    [DataContract]
    public abstract class FileNameInfo
    {
        [DataMember]
        public virtual string Extension { get; set; }

        [DataMember]
        public virtual string Name { get; set; }

        [IgnoreDataMember]
        public string FileName => Name + "." + Extension;
    }
}
