/*
 * Lists process exit codes: 0 to 6 for the launcher's own outcomes and Hlm_ members from 100
 * upward, several defined as offsets of the previous member.
 */
namespace HelpLibManagerLauncher
{
    internal enum exitCodes
    {
        OK = 0,
        HlmNotFound = 1,
        OtherError = 2,
        HlmAlreadyRunning = 3,
        LocalStoreNotInitialized = 4,
        MissingCommandLineArg = 5,
        CatalogNotInstalled = 6,
        Hlm_InvalidCmdArgs = 100,
        /// <summary>
        /// The chained offsets give 110, 120, 130, 131, 140 and 150 for the next six members.
        /// </summary>
        Hlm_MissingOrInvalidAppConfig = Hlm_InvalidCmdArgs + 10,
        Hlm_FailOnMachineLock = Hlm_MissingOrInvalidAppConfig + 10,
        Hlm_MissingCatalogInfo = Hlm_FailOnMachineLock + 10,
        Hlm_InvalidCatalogInfo = Hlm_MissingCatalogInfo + 1,
        Hlm_FailOnSettingLocalStore = Hlm_InvalidCatalogInfo + 9,
        Hlm_InvalidHelpLocation = Hlm_FailOnSettingLocalStore + 10,
        Hlm_NoBooksToUninstall = 200,
        /// <summary>
        /// The last four members are 400, 401, 402 and 403.
        /// </summary>
        Hlm_FailOnSilentUnInstall = 400,
        Hlm_FailOnSilentInstall = Hlm_FailOnSilentUnInstall + 1,
        Hlm_NonAdminSetsLocalStoreOnSilentMode = Hlm_FailOnSilentInstall + 1,
        Hlm_Others = Hlm_NonAdminSetsLocalStoreOnSilentMode + 1
    }
}
