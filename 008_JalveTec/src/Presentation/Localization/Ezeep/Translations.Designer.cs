namespace JalveTec.Presentation.Localization.Ezeep {
    using System.ComponentModel;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von einem Microsoft StronglyTypedResourceBuilder
    // automatisch generiert (Klasse "StronglyTypedResourceBuilder" wurde von ResGen oder Visual Studio erstellt).
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
    // mit der Option /str erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Translations {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Translations() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JalveTec.Presentation.Localization.Ezeep.Translations", typeof(Translations).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string APP_BUTTON_ACCEPT_CAPT {
            get {
                return ResourceManager.GetString("APP_BUTTON_ACCEPT_CAPT", resourceCulture);
            }
        }
        
        public static string APP_BUTTON_CANCEL_CAPT {
            get {
                return ResourceManager.GetString("APP_BUTTON_CANCEL_CAPT", resourceCulture);
            }
        }
        
        public static string APP_BUTTON_CLOSE_CAPT {
            get {
                return ResourceManager.GetString("APP_BUTTON_CLOSE_CAPT", resourceCulture);
            }
        }
        
        public static string APP_BUTTON_COPY_CAPT {
            get {
                return ResourceManager.GetString("APP_BUTTON_COPY_CAPT", resourceCulture);
            }
        }
        
        public static string APP_BUTTON_NO_CAPT {
            get {
                return ResourceManager.GetString("APP_BUTTON_NO_CAPT", resourceCulture);
            }
        }
        
        public static string APP_BUTTON_RETRY_CAPT {
            get {
                return ResourceManager.GetString("APP_BUTTON_RETRY_CAPT", resourceCulture);
            }
        }
        
        public static string APP_BUTTON_YES_CAPT {
            get {
                return ResourceManager.GetString("APP_BUTTON_YES_CAPT", resourceCulture);
            }
        }
        
        public static string APP_COPYRIGHT {
            get {
                return ResourceManager.GetString("APP_COPYRIGHT", resourceCulture);
            }
        }
        
        public static string APP_DESCRIPTION {
            get {
                return ResourceManager.GetString("APP_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string APP_HEADING_ABOUT {
            get {
                return ResourceManager.GetString("APP_HEADING_ABOUT", resourceCulture);
            }
        }
        
        public static string APP_HEADING_MYPRINTERS {
            get {
                return ResourceManager.GetString("APP_HEADING_MYPRINTERS", resourceCulture);
            }
        }
        
        public static string APP_HEADING_REMAP {
            get {
                return ResourceManager.GetString("APP_HEADING_REMAP", resourceCulture);
            }
        }
        
        public static string APP_HEADING_SELECTION {
            get {
                return ResourceManager.GetString("APP_HEADING_SELECTION", resourceCulture);
            }
        }
        
        public static string APP_HEADING_SUMMARY {
            get {
                return ResourceManager.GetString("APP_HEADING_SUMMARY", resourceCulture);
            }
        }
        
        public static string APP_HELP_LINK_DESC {
            get {
                return ResourceManager.GetString("APP_HELP_LINK_DESC", resourceCulture);
            }
        }
        
        public static string APP_LABEL_LANGUAGE {
            get {
                return ResourceManager.GetString("APP_LABEL_LANGUAGE", resourceCulture);
            }
        }
        
        public static string APP_LABEL_VERSION {
            get {
                return ResourceManager.GetString("APP_LABEL_VERSION", resourceCulture);
            }
        }
        
        public static string APP_NAME_ABBR {
            get {
                return ResourceManager.GetString("APP_NAME_ABBR", resourceCulture);
            }
        }
        
        public static string APP_NAME_FULL {
            get {
                return ResourceManager.GetString("APP_NAME_FULL", resourceCulture);
            }
        }
        
        public static string APP_PLACEHOLDER_EMPTY {
            get {
                return ResourceManager.GetString("APP_PLACEHOLDER_EMPTY", resourceCulture);
            }
        }
        
        public static string APP_SHELL_HANDLER_BALLOON {
            get {
                return ResourceManager.GetString("APP_SHELL_HANDLER_BALLOON", resourceCulture);
            }
        }
        
        public static string APP_SHELL_HANDLER_CLOSE {
            get {
                return ResourceManager.GetString("APP_SHELL_HANDLER_CLOSE", resourceCulture);
            }
        }
        
        public static string APP_SHELL_HANDLER_DESCRIPTION {
            get {
                return ResourceManager.GetString("APP_SHELL_HANDLER_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string APP_SINGLE_INSTANCE_DESC {
            get {
                return ResourceManager.GetString("APP_SINGLE_INSTANCE_DESC", resourceCulture);
            }
        }
        
        public static string APP_SINGLE_INSTANCE_HEAD {
            get {
                return ResourceManager.GetString("APP_SINGLE_INSTANCE_HEAD", resourceCulture);
            }
        }
        
        public static string APP_TITLE {
            get {
                return ResourceManager.GetString("APP_TITLE", resourceCulture);
            }
        }
        
        public static string ATTENTION_REASON_SET_DEFAULT_PRINTER {
            get {
                return ResourceManager.GetString("ATTENTION_REASON_SET_DEFAULT_PRINTER", resourceCulture);
            }
        }
        
        public static string ATTENTION_TITLE_SET_DEFAULT_PRINTER {
            get {
                return ResourceManager.GetString("ATTENTION_TITLE_SET_DEFAULT_PRINTER", resourceCulture);
            }
        }
        
        public static string BACKEND_DEFAULT_PRINTER_SET_FAILED {
            get {
                return ResourceManager.GetString("BACKEND_DEFAULT_PRINTER_SET_FAILED", resourceCulture);
            }
        }
        
        public static string BACKEND_TPAC_INPUT_ENCODING_NOT_UTF8 {
            get {
                return ResourceManager.GetString("BACKEND_TPAC_INPUT_ENCODING_NOT_UTF8", resourceCulture);
            }
        }
        
        public static string BUTTON_SELECT_PRINTERS_CAPT {
            get {
                return ResourceManager.GetString("BUTTON_SELECT_PRINTERS_CAPT", resourceCulture);
            }
        }
        
        public static string BUTTON_SELECT_PRINTERS_DESC {
            get {
                return ResourceManager.GetString("BUTTON_SELECT_PRINTERS_DESC", resourceCulture);
            }
        }
        
        public static string ERROR_ADVICE_T1 {
            get {
                return ResourceManager.GetString("ERROR_ADVICE_T1", resourceCulture);
            }
        }
        
        public static string ERROR_ADVICE_T2 {
            get {
                return ResourceManager.GetString("ERROR_ADVICE_T2", resourceCulture);
            }
        }
        
        public static string ERROR_ADVICE_T3 {
            get {
                return ResourceManager.GetString("ERROR_ADVICE_T3", resourceCulture);
            }
        }
        
        public static string EXTERNAL_CALL_ERROR_APP_NOT_FOUND {
            get {
                return ResourceManager.GetString("EXTERNAL_CALL_ERROR_APP_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string EXTERNAL_CALL_ERROR_SVC_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("EXTERNAL_CALL_ERROR_SVC_NOT_INSTALLED", resourceCulture);
            }
        }
        
        public static string EXTERNAL_CALL_ERROR_SVC_NOT_RUNNING {
            get {
                return ResourceManager.GetString("EXTERNAL_CALL_ERROR_SVC_NOT_RUNNING", resourceCulture);
            }
        }
        
        public static string FILTER_CATEGORY_PROPERTIES {
            get {
                return ResourceManager.GetString("FILTER_CATEGORY_PROPERTIES", resourceCulture);
            }
        }
        
        public static string FILTER_CATEGORY_RECENT {
            get {
                return ResourceManager.GetString("FILTER_CATEGORY_RECENT", resourceCulture);
            }
        }
        
        public static string HANDLER_ERROR_CALL_TO_EXTERNAL_APPLICATUION_FAILED {
            get {
                return ResourceManager.GetString("HANDLER_ERROR_CALL_TO_EXTERNAL_APPLICATUION_FAILED", resourceCulture);
            }
        }
        
        public static string HANDLER_ERROR_CALL_TPAC_GET_FAILED {
            get {
                return ResourceManager.GetString("HANDLER_ERROR_CALL_TPAC_GET_FAILED", resourceCulture);
            }
        }
        
        public static string HANDLER_ERROR_CALL_TPAC_REMAP_FAILED {
            get {
                return ResourceManager.GetString("HANDLER_ERROR_CALL_TPAC_REMAP_FAILED", resourceCulture);
            }
        }
        
        public static string HANDLER_ERROR_CALL_TPAC_SET_FAILED {
            get {
                return ResourceManager.GetString("HANDLER_ERROR_CALL_TPAC_SET_FAILED", resourceCulture);
            }
        }
        
        public static string HANDLER_TITLE_EXTERNAL_APPLICATION {
            get {
                return ResourceManager.GetString("HANDLER_TITLE_EXTERNAL_APPLICATION", resourceCulture);
            }
        }
        
        public static string HANDLER_TITLE_GENERIC_APPLICATION {
            get {
                return ResourceManager.GetString("HANDLER_TITLE_GENERIC_APPLICATION", resourceCulture);
            }
        }
        
        public static string HANDLER_TITLE_TPAC_APPLICATION {
            get {
                return ResourceManager.GetString("HANDLER_TITLE_TPAC_APPLICATION", resourceCulture);
            }
        }
        
        public static string HELP_URL_LONG {
            get {
                return ResourceManager.GetString("HELP_URL_LONG", resourceCulture);
            }
        }
        
        public static string HELP_URL_SHORT {
            get {
                return ResourceManager.GetString("HELP_URL_SHORT", resourceCulture);
            }
        }
        
        public static string LANG_NAME {
            get {
                return ResourceManager.GetString("LANG_NAME", resourceCulture);
            }
        }
        
        public static string ONE_OR_MORE_ERRORS_OCCURED {
            get {
                return ResourceManager.GetString("ONE_OR_MORE_ERRORS_OCCURED", resourceCulture);
            }
        }
        
        public static string PRINTER_ACCESS_WARN_ADMN {
            get {
                return ResourceManager.GetString("PRINTER_ACCESS_WARN_ADMN", resourceCulture);
            }
        }
        
        public static string PRINTER_ACCESS_WARN_DESC {
            get {
                return ResourceManager.GetString("PRINTER_ACCESS_WARN_DESC", resourceCulture);
            }
        }
        
        public static string PRINTER_ACCESS_WARN_DESC_2 {
            get {
                return ResourceManager.GetString("PRINTER_ACCESS_WARN_DESC_2", resourceCulture);
            }
        }
        
        public static string PRINTER_ACCESS_WARN_DESC_3 {
            get {
                return ResourceManager.GetString("PRINTER_ACCESS_WARN_DESC_3", resourceCulture);
            }
        }
        
        public static string PRINTER_ACCESS_WARN_HEAD {
            get {
                return ResourceManager.GetString("PRINTER_ACCESS_WARN_HEAD", resourceCulture);
            }
        }
        
        public static string PRINTER_BACKEND_FAILURE {
            get {
                return ResourceManager.GetString("PRINTER_BACKEND_FAILURE", resourceCulture);
            }
        }
        
        public static string PRINTER_CONF_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_CONF_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_CONF_TEXT {
            get {
                return ResourceManager.GetString("PRINTER_CONF_TEXT", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_BUTTON_ALREADY_DEFAULT_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_BUTTON_ALREADY_DEFAULT_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_BUTTON_REMOVE_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_BUTTON_REMOVE_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_BUTTON_SET_DEFAULT_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_BUTTON_SET_DEFAULT_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_LABEL_CHANGING_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_LABEL_CHANGING_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_LABEL_COLOR_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_LABEL_COLOR_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_LABEL_DEFAULT_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_LABEL_DEFAULT_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_LABEL_DUPLEX_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_LABEL_DUPLEX_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_LABEL_FAILED_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_LABEL_FAILED_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_LABEL_IS_NEW {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_LABEL_IS_NEW", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_LABEL_MONO_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_LABEL_MONO_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_LABEL_NO_ACCESS {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_LABEL_NO_ACCESS", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_LABEL_WAITING_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_LABEL_WAITING_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_ITEM_LINK_PREFERENCES_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_ITEM_LINK_PREFERENCES_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_LIST_0_RESULTS {
            get {
                return ResourceManager.GetString("PRINTER_LIST_0_RESULTS", resourceCulture);
            }
        }
        
        public static string PRINTER_LIST_1_RESULTS {
            get {
                return ResourceManager.GetString("PRINTER_LIST_1_RESULTS", resourceCulture);
            }
        }
        
        public static string PRINTER_LIST_HEAD_CAPT {
            get {
                return ResourceManager.GetString("PRINTER_LIST_HEAD_CAPT", resourceCulture);
            }
        }
        
        public static string PRINTER_LIST_N_RESULTS {
            get {
                return ResourceManager.GetString("PRINTER_LIST_N_RESULTS", resourceCulture);
            }
        }
        
        public static string PRINTER_SELECTION_LIMIT_EXCEEDED_BODY {
            get {
                return ResourceManager.GetString("PRINTER_SELECTION_LIMIT_EXCEEDED_BODY", resourceCulture);
            }
        }
        
        public static string PRINTER_SELECTION_LIMIT_EXCEEDED_HEAD {
            get {
                return ResourceManager.GetString("PRINTER_SELECTION_LIMIT_EXCEEDED_HEAD", resourceCulture);
            }
        }
        
        public static string PRINTER_SPECIALGROUPNAME_DEFAULT {
            get {
                return ResourceManager.GetString("PRINTER_SPECIALGROUPNAME_DEFAULT", resourceCulture);
            }
        }
        
        public static string PRINTER_SPECIALGROUPNAME_LOCAL {
            get {
                return ResourceManager.GetString("PRINTER_SPECIALGROUPNAME_LOCAL", resourceCulture);
            }
        }
        
        public static string REMAP_BUTTON_CAPT {
            get {
                return ResourceManager.GetString("REMAP_BUTTON_CAPT", resourceCulture);
            }
        }
        
        public static string REMAP_CAPT {
            get {
                return ResourceManager.GetString("REMAP_CAPT", resourceCulture);
            }
        }
        
        public static string REMAP_DESC {
            get {
                return ResourceManager.GetString("REMAP_DESC", resourceCulture);
            }
        }
        
        public static string SEARCH_WATERMARK {
            get {
                return ResourceManager.GetString("SEARCH_WATERMARK", resourceCulture);
            }
        }
        
        public static string SELFSERVICE_DISABLED {
            get {
                return ResourceManager.GetString("SELFSERVICE_DISABLED", resourceCulture);
            }
        }
        
        public static string TOP_BAR_ADD_PRINTER {
            get {
                return ResourceManager.GetString("TOP_BAR_ADD_PRINTER", resourceCulture);
            }
        }
        
        public static string TPAC_CALL_ERROR_LICENCES {
            get {
                return ResourceManager.GetString("TPAC_CALL_ERROR_LICENCES", resourceCulture);
            }
        }
        
        public static string USER_DB_NOT_AVAILABLE {
            get {
                return ResourceManager.GetString("USER_DB_NOT_AVAILABLE", resourceCulture);
            }
        }
    }
}
