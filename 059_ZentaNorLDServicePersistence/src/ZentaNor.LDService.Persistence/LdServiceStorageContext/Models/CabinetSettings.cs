/*
 * Holds per-cabinet settings as an EF complex type stored inside the Cabinet row. It can also
 * round-trip the whole object through one JSON string via Serialized.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using ZentaNor.LDService.Common.Models;
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    [ComplexType]
    public class CabinetSettings
    {
        /// <summary>
        /// UseGlobalFilter defaults to true; every other property starts null or false.
        /// </summary>
        public CabinetSettings()
        {
            StorageLocation = null;
            SyncSessionsRetentionPolicy = null;
            LogsRetentionPolicy = null;
            CustomFilter = null;
            UseGlobalFilter = true;
        }

        public string StorageLocation { get; set; }

        public RetentionPolicy SyncSessionsRetentionPolicy { get; set; }
        
        public RetentionPolicy LogsRetentionPolicy { get; set; }

        public bool IsSynchronizationPaused { get; set; }

        public FilterModel CustomFilter { get; set; }

        public bool UseGlobalFilter { get; set; }

        /// <summary>
        /// JsonIgnore keeps the serializer from reading Serialized while serializing this object,
        /// which would call this getter again without end.
        /// </summary>
        [JsonIgnore]
        public string Serialized { 
            get { return JsonConvert.SerializeObject(this); } 
            set
            {
                // Null or empty input leaves the current values untouched.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // Json.NET builds the copy through the constructor above, so JSON lacking
                // UseGlobalFilter yields true, not false. The fields are then copied onto this
                // instance, because a setter cannot replace the object itself.
                var settings = JsonConvert.DeserializeObject<CabinetSettings>(value);
                StorageLocation = settings.StorageLocation;
                SyncSessionsRetentionPolicy = settings.SyncSessionsRetentionPolicy;
                LogsRetentionPolicy = settings.LogsRetentionPolicy;
                IsSynchronizationPaused = settings.IsSynchronizationPaused;
                UseGlobalFilter = settings.UseGlobalFilter;
                CustomFilter = settings.CustomFilter;

            } 
        }
    }
}
