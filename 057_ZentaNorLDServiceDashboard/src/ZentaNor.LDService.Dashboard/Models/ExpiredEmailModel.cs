namespace ZentaNor.LDService.Dashboard.Models
{
    /// <summary>
    /// Data for IEmailRenderer.GetExpireEmailBody.
    /// </summary>
    public class ExpiredEmailModel
    {
        public int Id { get; set; }
        public string UserName { get; set; }

        public string BodyTitle { get; set; }
        public string Url { get; set; }
    }
}
