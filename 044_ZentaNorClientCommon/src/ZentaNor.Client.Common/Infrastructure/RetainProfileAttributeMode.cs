 /*
  * Enumeration of how profile attributes are retained on save.
  */
 namespace ZentaNor.Client.Common.Infrastructure
{
    public enum RetainProfileAttributeMode
    {
        DoNotRetain,
        RetainAndShow,
        SilentSave
    }
}
