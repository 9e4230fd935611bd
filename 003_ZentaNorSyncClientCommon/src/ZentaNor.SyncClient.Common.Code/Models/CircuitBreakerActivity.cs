/*
 * Concrete type for ordinary activities; it adds nothing to the shared base columns.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class CircuitBreakerActivity : CircuitBreakerActivityBase
    {
    }
}
