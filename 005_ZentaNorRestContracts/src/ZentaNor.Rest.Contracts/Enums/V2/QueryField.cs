/*
 * Numbers the fields a search query can name, as a plain int enum whose values matter more than
 * their order in the file. Members without an explicit value take the previous value plus one, so
 * the list is a series of runs, each restarting at an explicit number: a main run from -1 to 75,
 * sub-field blocks at 501, 701, 906 and 908, single values or small blocks at 112, 126, 201, 250
 * and 604, then 997 to 999, the custom attributes at 1000 and their descriptions at 11000. Apart
 * from the aliases after Divider, every value is distinct.
 */
namespace ZentaNor.Rest.Contracts.Enums.V2
{
    public enum QueryField
    {
            /// <summary>
            /// Starting the run at -1 makes Allparts 0, Allparts1 1, Acl 2, Title 3, NetbinderName
            /// 4 and CreateDate 5.
            /// </summary>
            Relevance = -1,
            Allparts,
            Allparts1,
            Acl,
            Title,
            NetbinderName,
            CreateDate,
            /// <summary>
            /// Jumps to 501, so the four members after it take 502 to 505; Creator must restate 6,
            /// or it would become 506 and shift every implicit member after it.
            /// </summary>
            CreateDateYear = 501,   /* NOT INDEXED */
            CreateDateMonth,  /* NOT INDEXED */
            CreateDateWeek,  /* NOT INDEXED */
            CreateDateDay,  /* NOT INDEXED */
            CreateDateWeekOfYear,  /* NOT INDEXED */
            Creator = 6,
            /// <summary>
            /// CreatorGUID is 906; LastModDate restates 7 so the main run resumes after Creator.
            /// </summary>
            CreatorGUID = 906,  /* NOT INDEXED */
            LastModDate = 7,
            /// <summary>
            /// Same pattern as the CreateDate block: 701, then 702 to 705, and LastModUser restates
            /// 8.
            /// </summary>
            LastModDateYear = 701,  /* NOT INDEXED */
            LastModDateMonth,  /* NOT INDEXED */
            LastModDateWeek,  /* NOT INDEXED */
            LastModDateDay,  /* NOT INDEXED */
            LastModDateWeekOfYear,  /* NOT INDEXED */
            LastModUser = 8,
            LastModUserGUID = 908,  /* NOT INDEXED */
            /// <summary>
            /// Restarts at 10, leaving 9 with no member; Extension is 11 and CalDateStart 12.
            /// </summary>
            Cabinets = 10,
            Extension,
            CalDateStart,
            /// <summary>
            /// CalDateEnd is 112, so TopFolder restates 13 and the run continues 14 to 20 through
            /// JumboFolders.
            /// </summary>
            CalDateEnd = 112,
            TopFolder = 13,
            Unprofiled,
            DeletedCabs,
            FolderEnvurl,
            XmlTo,
            XmlCc,
            XmlFrom,
            JumboFolders,           /* NOT INDEXED */
            /// <summary>
            /// Concepts = 21 repeats the value it would get anyway; Companies to Emails run 22 to
            /// 25.
            /// </summary>
            Concepts = 21,           /* NOT INDEXED */
            Companies,              /* NOT INDEXED */
            PersonNames,            /* NOT INDEXED */
            Locations,              /* NOT INDEXED */
            Emails,                 /* NOT INDEXED */
            /// <summary>
            /// Dates is 126; without DocDateTime = 26 below, DocDateTime would be 127 and the
            /// members up to SourceId would each move up by 101 until Nationality = 37 resets the
            /// count.
            /// </summary>
            Dates = 126,            /* NOT INDEXED */
            DocDateTime = 26,
            EmailAttach,
            EmailAttachExt,
            EmailAttachCount,
            EmailDomain,
            EmailId,
            EnvUrl,
            OfficialVersionNumber,
            VersionsCount,          /* NOT INDEXED */
            Source,
            SourceId,
            /// <summary>
            /// Another restated value: SourceId is 36, so Nationality would be 37 either way; it
            /// also anchors the run from here to VersionTitle.
            /// </summary>
            Nationality = 37,       /* NOT INDEXED */
            Religion,               /* NOT INDEXED */
            CreditCardNumbers,      /* NOT INDEXED */
            SocialSecurityNumbers,  /* NOT INDEXED */
            PhoneNumbers,           /* NOT INDEXED */
            Distance,               /* NOT INDEXED */
            Latitude,               /* NOT INDEXED */
            Longitude,              /* NOT INDEXED */
            URLs,                   /* NOT INDEXED */
            Time,                   /* NOT INDEXED */
            Numbers,                /* NOT INDEXED */
            Products,               /* NOT INDEXED */
            Money,                  /* NOT INDEXED */
            TitlePerson,            /* NOT INDEXED */
            TitleEntity,            /* NOT INDEXED */
            /// <summary>
            /// AclState is 52; inserting a member anywhere from here down shifts every following
            /// value up to VersionTitle, which is 75.
            /// </summary>
            AclState,
            OfficialVersionDescription,
            CheckedOutUser,
            CheckedOutDate,
            CheckedOut,
            VersionSize,
            VersionIsLocked,
            VersionDescription,
            VersionExtension,
            VersionIsOfficial,
            CMEKName,
            CollaborationSpaceID,
            SharedExternally,
            AllVersionSizes,        /* NOT INDEXED */
            OfficialVersionSize,
            Priority,
            EmailAttachmentName,
            DocumentDate,           /* NOT INDEXED */
            /// <summary>
            /// Content is 70, MasterKeyId 71, EmailAttachments 72 and ItemType 73.
            /// </summary>
            Content,        /* TOKENIZED */         /* NOT INDEXED */
            MasterKeyId,
            EmailAttachments,   /* TOKENIZED */         /* NOT INDEXED */
            ItemType,
            VersionTitles, /* NOT INDEXED */
            VersionTitle,
            /// <summary>
            /// A new block: Approved 201, Locked 202, Signed 203.
            /// </summary>
            Approved = 201, /* NOT INDEXED */
            Locked,         /* NOT INDEXED */
            Signed,         /* NOT INDEXED */
            /// <summary>
            /// MessageId 250, ConversationId 251, EmlConversationId 252.
            /// </summary>
            MessageId = 250,        /* NOT INDEXED */
            ConversationId,         /* NOT INDEXED */
            EmlConversationId,      /* NOT INDEXED */
            /// <summary>
            /// FlexStoreLocation stands alone at 604.
            /// </summary>
            FlexStoreLocation = 604,
            /// <summary>
            /// SortBy 997 and FastFlags 998 make DocId 999, one below the explicit start of the
            /// custom attributes.
            /// </summary>
            SortBy = 997,
            FastFlags = 998,
            DocId,

            /// <summary>
            /// CustomAttrNN is 1000 plus NN, so CustomAttr42 is 1042 and CustomAttr99 1099; the
            /// blank lines group them by tens and do not affect numbering.
            /// </summary>
            CustomAttr00 = 1000,
            CustomAttr01,
            CustomAttr02,
            CustomAttr03,
            CustomAttr04,
            CustomAttr05,
            CustomAttr06,
            CustomAttr07,
            CustomAttr08,
            CustomAttr09,

            CustomAttr10,
            CustomAttr11,
            CustomAttr12,
            CustomAttr13,
            CustomAttr14,
            CustomAttr15,
            CustomAttr16,
            CustomAttr17,
            CustomAttr18,
            CustomAttr19,

            CustomAttr20,
            CustomAttr21,
            CustomAttr22,
            CustomAttr23,
            CustomAttr24,
            CustomAttr25,
            CustomAttr26,
            CustomAttr27,
            CustomAttr28,
            CustomAttr29,

            CustomAttr30,
            CustomAttr31,
            CustomAttr32,
            CustomAttr33,
            CustomAttr34,
            CustomAttr35,
            CustomAttr36,
            CustomAttr37,
            CustomAttr38,
            CustomAttr39,

            CustomAttr40,
            CustomAttr41,
            CustomAttr42,
            CustomAttr43,
            CustomAttr44,
            CustomAttr45,
            CustomAttr46,
            CustomAttr47,
            CustomAttr48,
            CustomAttr49,

            CustomAttr50,
            CustomAttr51,
            CustomAttr52,
            CustomAttr53,
            CustomAttr54,
            CustomAttr55,
            CustomAttr56,
            CustomAttr57,
            CustomAttr58,
            CustomAttr59,

            CustomAttr60,
            CustomAttr61,
            CustomAttr62,
            CustomAttr63,
            CustomAttr64,
            CustomAttr65,
            CustomAttr66,
            CustomAttr67,
            CustomAttr68,
            CustomAttr69,

            CustomAttr70,
            CustomAttr71,
            CustomAttr72,
            CustomAttr73,
            CustomAttr74,
            CustomAttr75,
            CustomAttr76,
            CustomAttr77,
            CustomAttr78,
            CustomAttr79,

            CustomAttr80,
            CustomAttr81,
            CustomAttr82,
            CustomAttr83,
            CustomAttr84,
            CustomAttr85,
            CustomAttr86,
            CustomAttr87,
            CustomAttr88,
            CustomAttr89,

            CustomAttr90,
            CustomAttr91,
            CustomAttr92,
            CustomAttr93,
            CustomAttr94,
            CustomAttr95,
            CustomAttr96,
            CustomAttr97,
            CustomAttr98,
            CustomAttr99,

            /// <summary>
            /// Each custom attribute description is 11000 plus its number, e.g.
            /// CustomAttr42Description is 11042; the explicit value is required, since after
            /// CustomAttr99 the next implicit value would be 1100.
            /// </summary>
            CustomAttr00Description = 11000,

            CustomAttr01Description,
            CustomAttr02Description,
            CustomAttr03Description,
            CustomAttr04Description,
            CustomAttr05Description,
            CustomAttr06Description,
            CustomAttr07Description,
            CustomAttr08Description,
            CustomAttr09Description,

            CustomAttr10Description,
            CustomAttr11Description,
            CustomAttr12Description,
            CustomAttr13Description,
            CustomAttr14Description,
            CustomAttr15Description,
            CustomAttr16Description,
            CustomAttr17Description,
            CustomAttr18Description,
            CustomAttr19Description,

            CustomAttr20Description,
            CustomAttr21Description,
            CustomAttr22Description,
            CustomAttr23Description,
            CustomAttr24Description,
            CustomAttr25Description,
            CustomAttr26Description,
            CustomAttr27Description,
            CustomAttr28Description,
            CustomAttr29Description,

            CustomAttr30Description,
            CustomAttr31Description,
            CustomAttr32Description,
            CustomAttr33Description,
            CustomAttr34Description,
            CustomAttr35Description,
            CustomAttr36Description,
            CustomAttr37Description,
            CustomAttr38Description,
            CustomAttr39Description,

            CustomAttr40Description,
            CustomAttr41Description,
            CustomAttr42Description,
            CustomAttr43Description,
            CustomAttr44Description,
            CustomAttr45Description,
            CustomAttr46Description,
            CustomAttr47Description,
            CustomAttr48Description,
            CustomAttr49Description,

            CustomAttr50Description,
            CustomAttr51Description,
            CustomAttr52Description,
            CustomAttr53Description,
            CustomAttr54Description,
            CustomAttr55Description,
            CustomAttr56Description,
            CustomAttr57Description,
            CustomAttr58Description,
            CustomAttr59Description,

            CustomAttr60Description,
            CustomAttr61Description,
            CustomAttr62Description,
            CustomAttr63Description,
            CustomAttr64Description,
            CustomAttr65Description,
            CustomAttr66Description,
            CustomAttr67Description,
            CustomAttr68Description,
            CustomAttr69Description,

            CustomAttr70Description,
            CustomAttr71Description,
            CustomAttr72Description,
            CustomAttr73Description,
            CustomAttr74Description,
            CustomAttr75Description,
            CustomAttr76Description,
            CustomAttr77Description,
            CustomAttr78Description,
            CustomAttr79Description,

            CustomAttr80Description,
            CustomAttr81Description,
            CustomAttr82Description,
            CustomAttr83Description,
            CustomAttr84Description,
            CustomAttr85Description,
            CustomAttr86Description,
            CustomAttr87Description,
            CustomAttr88Description,
            CustomAttr89Description,

            CustomAttr90Description,
            CustomAttr91Description,
            CustomAttr92Description,
            CustomAttr93Description,
            CustomAttr94Description,
            CustomAttr95Description,
            CustomAttr96Description,
            CustomAttr97Description,
            CustomAttr98Description,
            CustomAttr99Description,
        /// <summary>
        /// Divider is larger than every other value, including the aliases listed after it.
        /// </summary>
        Divider = 999999,  /* MUST BE LAST */
        /// <summary>
        /// From here on each name is a second name for an earlier member and shares its number, so
        /// parsing either name gives the same value: DocumentName, DOCNAME and Name are all 3.
        /// </summary>
        DocumentName = Title,
        DOCNAME = Title,
        /// <summary>
        /// versionname is 74 and VersionNameFirstOnly 75.
        /// </summary>
        versionname = VersionTitles,
        VersionNameFirstOnly = VersionTitle,
        /// <summary>
        /// InternetMessageID is 250, DocumentFormat 11 and DocumentType 73.
        /// </summary>
        InternetMessageID = MessageId,
        DocumentFormat = Extension,
        DocumentType = ItemType,
        Name = Title
    }
}
