/*
 * Holds shared identifiers for MAPI property work: property-set GUIDs, numeric property ids and
 * tags, string names for named properties, message and folder class strings, lookup keys and bit
 * flags. Every member is a public static field rather than a const or readonly field. Each is
 * assigned when the class initializes, and any code can reassign it; the new value is then seen
 * everywhere in the process. The uint ids have the shape NamedProperty(Guid, uint) takes, and the
 * string names have the shape NamedProperty(Guid, string) takes.
 */
using System;

namespace GARDANIX
{
	/// <summary>
	/// Summary description for ConstantsManaged.
	/// </summary>
	public class ConstantsManaged
	{
		/// <summary>
		/// Private, so no instance can be created from outside; everything is reached through the
		/// static fields.
		/// </summary>
		private ConstantsManaged()
		{
		}

		/// <summary>
		/// PS_PUBLIC_STRINGS: {00020329-0000-0000-C000-000000000046}
		/// </summary>
		public static Guid   PS_PUBLIC_STRINGS                       = new Guid(0x00020329, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46);
		/// <summary>
		/// PSETID_Common: {00062008-0000-0000-C000-000000000046}
		/// </summary>
		public static Guid   COMMON_PROPERTIES                       = new Guid(0x00062008, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46);
        /// <summary>
        /// Numeric ids whose names carry the COMMON_PROPERTIES prefix, rising from 0x8540 to
        /// 0x85BF; the last one is named only by its own value.
        /// </summary>
        public static uint   COMMON_PROPERTIES_USER_PROPERTIES        = 0x8540;
        public static uint   COMMON_PROPERTIES_OUTLOOK_INTERNAL_VERSION = 0x8552;
        public static uint   COMMON_PROPERTIES_OUTLOOK_VERSION        = 0x8554;
        public static uint   COMMON_PROPERTIES_0x85BF                 = 0x85BF;


		/// <summary>
		/// QS_NAMED_PROPS_GUID: "{bae2e72b-2c8c-4edc-86fe-c57d84f51442}"
		/// </summary>
		public static Guid   QS_NAMED_PROPS_GUID                     = new Guid(0xbae2e72b, 0x2c8c, 0x4edc, 0x86,
																						 0xfe, 0xc5, 0x7d, 0x84, 0xf5,
																						 0x14, 0x42);

		/// <summary>
		/// QS_NAMED_PROP_OWN: 1
		/// </summary>
		public static uint   QS_NAMED_PROP_OWN                       = 1;

		/// <summary>
		/// QS_FOLDER_PROP_OWN: 0x3613001F
		/// </summary>
		public static uint   QS_FOLDER_PROP_OWN                      = 0x3613001F;

		/// <summary>
		/// QS_FOLDER_PROP_OWN_VALUE: "IPF.Note"
		/// </summary>
		public static string QS_FOLDER_PROP_OWN_VALUE                = "IPF.Note";

		/// <summary>
		/// QS_NAMED_PROP_QS_MESSAGE_ENTRYID: "QSMessageEID"
		/// </summary>
		public static string QS_NAMED_PROP_QS_MESSAGE_ENTRYID        = "QSMessageEID";

		/// <summary>
		/// QS_NAMED_PROP_DUMP_MESSAGE: "QSDumpMessageId"
		/// </summary>
		public static string QS_NAMED_PROP_DUMP_MESSAGE              = "QSDumpMessageId";

		/// <summary>
		/// QS_NAMED_PROP_CONFIG_MESSAGE: "QSConfigMessageId"
		/// </summary>
		public static string QS_NAMED_PROP_CONFIG_MESSAGE            = "QSConfigMessageId";

		/// <summary>
		/// QS_NAMED_PROP_CONFIG_IS_DYNAMIC: "QSConfigIsDynamic"
		/// </summary>
		public static string QS_NAMED_PROP_CONFIG_IS_DYNAMIC         = "QSConfigIsDynamic";

		/// <summary>
		/// QS_NAMED_PROP_CONFIG_HAS_DYNAMIC: "QSConfigHasDynamic"
		/// </summary>
		public static string QS_NAMED_PROP_CONFIG_HAS_DYNAMIC        = "QSConfigHasDynamic";

		/// <summary>
		/// QS_NAMED_PROP_CONFIG_MESSAGE_KEY: "QSConfigurationMessageKey"
		/// </summary>
		public static string QS_NAMED_PROP_CONFIG_MESSAGE_KEY        = "QSConfigurationMessageKey";

		/// <summary>
		/// QS_NAMED_PROP_QS_STORE: "QSStore"
		/// </summary>
		public static string QS_NAMED_PROP_QS_STORE                  = "QSStore";

		/// <summary>
		/// QS_MESSAGE_CLASS_CONFIG: "IPM.Note.QI.Configuration"
		/// </summary>
		public static string QS_MESSAGE_CLASS_CONFIG                 = "IPM.Note.QI.Configuration";

		/// <summary>
		/// QS_MESSAGE_KEY_FIELD: "Brarorio\tNew\tMessage\tKey\tField"
		/// </summary>
		public static string QS_MESSAGE_KEY_FIELD                    = "Brarorio\tNew\tMessage\tKey\tField";

		/// <summary>
		/// QS_ENTRYID_PREFIX: "MelriZa.Insight"
		/// </summary>
		public static string QS_ENTRYID_PREFIX                       = "MelriZa.Insight";

		/// <summary>
		/// QS_VIEW_NAME: "Brarorio Insight"
		/// </summary>
		public static string QS_VIEW_NAME                            = "Brarorio Insight";

		/// <summary>
		/// QS_NAMED_PROP_CONFIG_TEMPLATE_NAME: "QSConfigurationTemplateName"
		/// </summary>
		public static string QS_NAMED_PROP_CONFIG_TEMPLATE_NAME      = "QSConfigurationTemplateName";

		/// <summary>
		/// QS_NAMED_PROP_CONFIG_OFFLINEPROVIDER_NAME: "QSConfigurationOfflineProviderName"
		/// </summary>
		public static string QS_NAMED_PROP_CONFIG_OFFLINEPROVIDER_NAME   = "QSConfigurationOfflineProviderName";

		/// <summary>
		/// QS_NAMED_PROP_CONFIG_OFFLINEPROVIDER_TYPE: "QSConfigurationOfflineProviderType"
		/// </summary>
		public static string QS_NAMED_PROP_CONFIG_OFFLINEPROVIDER_TYPE   = "QSConfigurationOfflineProviderType";

		/// <summary>
		/// QS_NAMED_PROP_CONFIG_NOTIFIER_NAME: "QSConfigurationNotifierName"
		/// </summary>
		public static string QS_NAMED_PROP_CONFIG_NOTIFIER_NAME      = "QSConfigurationNotifierName";

		/// <summary>
		/// QS_NAMED_PROP_CONFIG_NOTIFIER_TYPE: "QSConfigurationNotifierType"
		/// </summary>
		public static string QS_NAMED_PROP_CONFIG_NOTIFIER_TYPE      = "QSConfigurationNotifierType";

        /// <summary>
        /// The value says SubFolder while the field name says FOLDER, so search by the string value
        /// when tracing where this key is stored or read.
        /// </summary>
        public static string QS_FOLDER_DYNAMIC_FILTER                = "QSSubFolderDynamicFilter";

		/// <summary>
		/// QS_NAMED_PROP_SUPPORT_CREATE: "SupportCreate"
		/// </summary>
		public static string QS_NAMED_PROP_SUPPORT_CREATE            = "SupportCreate";

        /// <summary>
        /// Pairs with QS_FOLDER_DYNAMIC_FILTER above; both values share the QSSubFolder prefix.
        /// </summary>
        public static string QS_FOLDER_DYNAMIC_KEY                   = "QSSubFolderDynamicKey";

		/// <summary>
		/// Unlike the homepage keys below, this value does not echo its field name, so a search for
		/// "FindFolder" will not find it.
		/// </summary>
		public static string QS_FIND_FOLDER_KEY                      = "FindDataSource";

        /// <summary>
        /// Each of these four values is its field name without QS_, written in PascalCase; for
        /// example, QS_STORE_HOMEPAGE holds "StoreHomePage".
        /// </summary>
        public static string QS_STORE_HOMEPAGE                       = "StoreHomePage";
        public static string QS_FOLDER_EMPTYCONFIGURATION_HOMEPAGE   = "FolderEmptyConfigurationHomePage";
        public static string QS_FOLDER_INVALIDCONFIGURATION_HOMEPAGE = "FolderInvalidConfigurationHomePage";
        public static string QS_NO_LICENSE_AVAILABLE_HOMEPAGE        = "NoLicenseAvailableHomePage";

		/// <summary>
		/// A single bit, 0x08000000 (bit 27). It has the same value as QS_FOLDER_ALLOW_DELETE, so
		/// the two cannot be told apart if both are tested in one flag word.
		/// </summary>
		public static uint QS_MESSAGE_FLAG_OWN              = 0x08000000;

		/// <summary>
		/// Bit 27; tested separately from QS_FOLDER_FORCE_DELETE because the two bits do not
		/// overlap.
		/// </summary>
		public static uint QS_FOLDER_ALLOW_DELETE  = 0x08000000;
		/// <summary>
		/// Bit 26, so both delete flags can be set together: 0x08000000 | 0x04000000 = 0x0C000000,
		/// and each is checked with its own mask.
		/// </summary>
		public static uint QS_FOLDER_FORCE_DELETE  = 0x04000000;

		/// <summary>
		/// QS_STORE_MODE_RUNTIME: "IsModeRuntime"
		/// </summary>
		public static string QS_STORE_MODE_RUNTIME                  = "IsModeRuntime";
	}
}
