namespace ZentaNor.Client.WordAddIn.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZentaNor.Client.WordAddIn.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compare two documents.
        /// </summary>
        internal static string CompareScreentip {
            get {
                return ResourceManager.GetString("CompareScreentip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compare.
        /// </summary>
        internal static string NdCompareLabel {
            get {
                return ResourceManager.GetString("NdCompareLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compare two versions of a ZentaNor document, or a ZentaNor document with a local one, and show the differences in a new document..
        /// </summary>
        internal static string NdCompareSupertip {
            get {
                return ResourceManager.GetString("NdCompareSupertip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving as an attachment is available for a comparison made from ZentaNor documents..
        /// </summary>
        internal static string SaveAsAttachmentDisabledSuperTip {
            get {
                return ResourceManager.GetString("SaveAsAttachmentDisabledSuperTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save this document as a read-only attachment of a ZentaNor document..
        /// </summary>
        internal static string SaveAsAttachmentEnabledSuperTip {
            get {
                return ResourceManager.GetString("SaveAsAttachmentEnabledSuperTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save as Attachment.
        /// </summary>
        internal static string SaveAsAttachmentLable {
            get {
                return ResourceManager.GetString("SaveAsAttachmentLable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The attachment could not be saved..
        /// </summary>
        internal static string SaveAttachmentErrorMessage {
            get {
                return ResourceManager.GetString("SaveAttachmentErrorMessage", resourceCulture);
            }
        }
    }
}
