namespace ExchangeSDK.Tools.ExchangeTreeView
{
    /// <summary>
    /// List the localizable errors that will be handled by this control
    /// </summary>
    public enum LocalizableErrors
    {
        /// <summary>
        /// Folder Already Exists
        /// </summary>
        FolderAlreadyExists,
        /// <summary>
        /// Row Already Exists
        /// </summary>
        RowAlreadyExists,
        /// <summary>
        /// No Nodes to Remove
        /// </summary>
        NoNodesToRemove,
        /// <summary>
        /// Root Does Not Exist
        /// </summary>
        RootDoesNotExist,
        /// <summary>
        /// Exchange is Not Available
        /// </summary>
        ExchangeNotAvailable,
        /// <summary>
        /// Folder Not Found
        /// </summary>
        FolderNotFound,
        /// <summary>
        /// Row Limit
        /// </summary>
        RowLimit,
        /// <summary>
        /// Root Already Exists
        /// </summary>
        RootAlreadyExists,
        /// <summary>
        /// Drag Not Allowed Across Servers
        /// </summary>
        DragNotAllowedAcrossServers,
        /// <summary>
        /// Special Characters In Credentials
        /// </summary>
        SpecialCharactersInCredentials, 
        /// <summary>
        /// Could not delete folder.
        /// </summary>
        UnableToDeleteFolder,
        /// <summary>
        /// Could not move folder.
        /// </summary>
        UnableToMoveFolder,
        /// <summary>
        /// Could not copy folder
        /// </summary>
        UnableToCopyFolder,
        /// <summary>
        /// Could not rename folder.
        /// </summary>
        UnableToRenameFolder,

        /// <summary>
        /// Connection Problem
        /// </summary>
        ConnectionProblem
    }; 
}
