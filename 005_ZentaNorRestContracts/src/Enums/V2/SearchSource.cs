namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    /// SearchSource
    /// </summary>
    public enum SearchSource
    {
        /// <summary>
        /// NDWinCommandHandlingBatchCls::Other
        /// </summary>
        Other = 0,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::InternalCallSkipLogging
        /// </summary>
        InternalCallSkipLogging = 1,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::EmailDedup
        /// </summary>
        EmailDedup,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::TopLevelFolders
        /// </summary>
        TopLevelFolders,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::MassDelete
        /// </summary>
        MassDelete,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::MassProfile
        /// </summary>
        MassProfile,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::MassAcl
        /// </summary>
        MassAcl,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::MassCopy
        /// </summary>
        MassCopy,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::MassFile
        /// </summary>
        MassFile,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::MassAddWorkspacesToHomepages
        /// </summary>
        MassAddWorkspacesToHomepages,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::ArchiveDocuments
        /// </summary>
        ArchiveDocuments,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::RemoveUserFromShareSpace
        /// </summary>
        RemoveUserFromShareSpace,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::RemoveFromFolders
        /// </summary>
        RemoveFromFolders,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::ContainingFolders
        /// </summary>
        ContainingFolders,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::NdSync
        /// </summary>
        NdSync,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::OrganizeWorkspace
        /// </summary>
        OrganizeWorkspace,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::FindWorkspace
        /// </summary>
        FindWorkspace,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::AutoUnfile
        /// </summary>
        AutoUnfile,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::PrintSearchResults
        /// </summary>
        PrintSearchResults,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::RetentionPolicies
        /// </summary>
        RetentionPolicies,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::CopyCabinet
        /// </summary>
        CopyCabinet,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::DisplayFilter
        /// </summary>
        DisplayFilter,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::DisplaySavedSearch
        /// </summary>
        DisplaySavedSearch,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::DisplayMatchingCount
        /// </summary>
        DisplayMatchingCount,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::RestSavedSearch
        /// </summary>
        RestSavedSearch,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::RestFilter
        /// </summary>
        RestFilter,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::RestSearch
        /// </summary>
        RestSearch,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::Nd2Search
        /// </summary>
        Nd2Search,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::Nd2Workspace
        /// </summary>
        Nd2Workspace,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::OpenSearchWidget
        /// </summary>
        OpenSearchWidget,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::CabinetCalendar
        /// </summary>
        CabinetCalendar,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::SearchAnalysis
        /// </summary>
        SearchAnalysis,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::SimpleSearch
        /// </summary>
        SimpleSearch,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::AdvancedSearch
        /// </summary>
        AdvancedSearch,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::MyEmail
        /// </summary>
        MyEmail,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::WorkspaceCannedSearch
        /// </summary>
        WorkspaceCannedSearch,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::WebDavFilter
        /// </summary>
        WebDavFilter,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::SoapFilter
        /// </summary>
        SoapFilter,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::SoapSavedSearch
        /// </summary>
        SoapSavedSearch,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::SoapSearch
        /// </summary>
        SoapSearch,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::DocId
        /// </summary>
        DocId,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::Unprofiled
        /// </summary>
        UnprofiledQuery,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::RecentAddsQuery
        /// </summary>
        RecentAddsQuery,
        /// <summary>
        /// NDWinCommandHandlingBatchCls::SmartFolders
        /// </summary>
        SmartFolders
    }
}
