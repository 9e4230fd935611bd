/*
 * Holds the display names passed as Name to Log (JournalParameter) attributes, which label
 * parameters of journaled proxy methods.
 */
namespace ZentaNor.Client.COM;

public static class JournalParameterDisplayNames
{
    public const string CABINET = "cabinet";
    /// <summary>
    /// Labels the nullable window handle parameters of Login and LoginSynchronously.
    /// </summary>
    public const string PARENT_WINDOW = "parent window";
    public const string SHOW_FILE_NAME_EDITOR = "show file name editor";
    public const string GET_PROFILE_ATTRIBUTES = "get profile attributes";
    public const string ALLOW_CABINET_SELECTION = "allow cabinet selection";
    public const string FILE = "file";
    public const string MULTI_SELECT = "multi select";
    public const string USE_CABINET_PROFILE_ATTRIBUTES = "use cabinet profile";
    public const string PROFILE_ATTRIBUTES_PRESENCE = "profile attributes presence";
    public const string DOC_ID ="doc id";
    public const string DOC_VERSION = "doc version";
    public const string DOC_NAME = "document name";
    public const string FILE_TYPES = "file types";
    public const string NAVIGATION_PATH = "navigation path";
    /// <summary>
    /// Used together with HashParameterValue = true, so this label names the hashed client id
    /// parameter.
    /// </summary>
    public const string CLIENT_ID_HASH = "client id hash";
}
