/*
 * Carries one registry read outcome: whether the name existed, parsed, and its value.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
   public class ReadRegistrySettingResult<T>
   {
      public bool KeyExists { get; set; }
      public bool ValueIsValid { get; set; }
      public T Value { get; set; }
   }
}
