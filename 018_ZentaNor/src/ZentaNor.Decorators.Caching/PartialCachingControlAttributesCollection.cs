namespace ZentaNor.Decorators.Caching;

using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
        
/// <summary>
/// Collection of attributes objects. 
/// Stores attributes together with expiration data. 
/// This information will be used after partial cache data invalidation 
/// in order to determine if data loading operation is needed
/// </summary>
/// <typeparam name="T">Attribute type</typeparam>
public class PartialCachingControlAttributesCollection<T> : ConcurrentDictionary<T, DateTime>
{
    /// <summary>
    /// Clear expired attributes data supplied with expiration datetime.
    /// </summary>
    public void ClearExpiredAttributesData()
    {
        // The list is copied before removal. Entries set to DateTime.MinValue are always earlier
        // than now, so they are cleared here too.
        this.Where(i => i.Value < DateTime.Now)
            .ToList()
            .ForEach(i => this.TryRemove(i.Key, out DateTime value));
    }

    /// <summary>
    /// Assign new expiration datetime value to the specific list of attributes
    /// </summary>
    /// <param name="attributesToUpdate">attributes collection whic should get
    /// new expiration datetime</param>
    /// <param name="expirationDate">new expiration datetime value for atributes</param>
    public void UpdateAttributesExpirationDate(IEnumerable<T> attributesToUpdate, DateTime expirationDate)
    {
        foreach (var attr in attributesToUpdate)
        {
            this.AddOrUpdate(attr, expirationDate,
                (key, oldValue) => expirationDate);
        }
    }

    /// <summary>
    /// Setup attribute data state as Obsolete (require actual data load).
    /// </summary>
    /// <param name="attributesToInvalidate">attributes collection which should
    /// require update of actual data</param>
    public void InvalidateAttributesData(IEnumerable<T> attributesToInvalidate)
    {
        // This compares the reference with null, so only a null argument returns early. An empty
        // collection just loops zero times.
        if (attributesToInvalidate == default(List<T>))
            return;

        foreach (var attr in attributesToInvalidate)
        {
            // DateTime.MinValue is never later than now, so these attributes drop out of
            // GetAttributesWithActualData until they get a new expiration date.
            this.AddOrUpdate(attr, DateTime.MinValue,
                (key, oldValue) => DateTime.MinValue);
        }
    }

    /// <summary>
    /// Get collection of attributes which have actual data already
    /// </summary>
    /// <returns>Actual attributes collection</returns>
    public IEnumerable<T> GetAttributesWithActualData()
    {
        var currentData = DateTime.Now;

        // The result is lazy but uses the time taken at the call. The comparison is strict, so an
        // attribute expiring exactly at that moment does not count as actual.
        return this.Where(i => i.Value > currentData)
                    .Select(i => i.Key);
    }

}
