namespace ZentaNor.Client.COM.Enums;

/// <summary>
/// Defines the presence of the profile attributes panel.
/// </summary>
/// <remarks>
/// With application version 5.4.0 this enum can be automatically imported in winvbs scripts.
/// All enums defined in this file can be used in winvbs as follows:
/// nd.ProfileAttributesPresence.PresentAndMandatory or ZentaNor.Client.COM.Enums.ProfileAttributesPresence.PresentAndMandatory
/// </remarks>
public enum ProfileAttributesPresence
{
    /// <remarks>
    ///<para> It doesn't matter if the cabinet has a mandatory profile set or not - the validation will be done in any case.</para>
    /// <para>This is the default value.</para>
    /// </remarks>
    PresentAndMandatory,

    /// <summary>
    /// The profile attributes panel is present in this cabinet only if the cabinet profile is not a profile in internal defaults mode.
    /// </summary>
    /// <remarks>
    /// <para>This value doesn't guarantee that there will be profile attributes to display, nor that there are mandatory attributes to validate if so.</para>
    /// </remarks>
    Present,

    /// <remarks>
    /// The profile attributes panel is not present for this cabinet and there will be no validation at all.
    /// </remarks>
    NotPresent,
    /// <summary>
    /// Values here are implicit: PresentAndMandatory 0, Present 1, NotPresent 2, NotVisible 3,
    /// ReadOnly 4. IBrowseCabinetInfo.ProfileAttributesPresence passes them as a plain int, so add
    /// new members only after ReadOnly.
    /// </summary>
    NotVisible,
    ReadOnly
}
