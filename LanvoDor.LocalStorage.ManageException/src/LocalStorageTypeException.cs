namespace LanvoDor.LocalStorage.ManageException
{
    /// <summary>
    /// Error codes of the local storage's validations; they are the codes of ConstantsException.
    /// </summary>
    public enum LocalStorageTypeException
    {
        CatalogDefaulData = ConstantsException.ERROR_CODE_DESCRIPTION_NULL_OR_TOO_BIG,
        IncorrectCompany = ConstantsException.ERROR_CODE_IDENTITY_WORK_NOT_MATCH,
        DefaultPaginationValues = ConstantsException.ERROR_CODE_INVALID_PAGING_DATA,
        NotCompareCountRegister = ConstantsException.ERROR_CODE_ERROR_NOT_EXIST_GUIDS,
        RegisterDeletedNotExist = ConstantsException.ERROR_CODE_ERROR_NOT_EXIST_GUID
    }
}
