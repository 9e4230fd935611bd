namespace ZentaNor.Rest.Contracts.Enums
{
    /// <summary>
    /// Values are implicit, 0 to 7, so reordering changes them. The default value is
    /// ShouldNotBeCheckedOutByAnyone.
    /// </summary>
    public enum CheckOutState
    {
        /// <summary>Document/Folder should not be checked out by any user.</summary>
        ShouldNotBeCheckedOutByAnyone,
        /// <summary>Document/Folder should be checked out by the current user.</summary>
        ShouldBeCheckedOutByCurrentUser,
        /// <summary>Document/Folder should not be checked out by another user.</summary>
        ShouldNotBeCheckedOutBySomeoneElse,
        /// <summary>Check-out state is not sent (checkOutRequired=none).</summary>
        None,
        /// <summary>Check-out is required.</summary>
        Enabled,
        /// <summary>Check-out is not required.</summary>
        Disabled,
        Unchecked,
        Unedited
    }
}
