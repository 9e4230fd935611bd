/*
 * Plain data holder with two settable integers, Period and Amount, both defaulting to zero.
 */
namespace ZentaNor.LDService.Common.Models
{
    public class RetentionPolicy
    {
        public int Period { get; set; }
        public int Amount { get; set; }
    }
}
