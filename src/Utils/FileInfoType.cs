namespace Utils {
    /// <summary>
    /// Kind of a row in FileInfoTable. FileInfo.Type stores the value as a number, and the
    /// FileInfoRepository queries select rows of these four kinds.
    /// </summary>
    public enum FileInfoType {
        FILE,
        FOLDER,
        DELETED_FILE,
        DELETED_FOLDER
    }
}
