namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class RetentionPolicy
    {
        public int Period { get; set; }
        public int Amount { get; set; }
    }
}
