/*
 * A service host a credential can be bound to. The first label of HostName decides its place in
 * the UI order.
 */
namespace ZentaNor.LDService.Dashboard.Models
{
    public class HostModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string HostName { get; set; }
        public string ClientId { get; set; }
        public string RedirectUrl { get; set; }
    }
}
