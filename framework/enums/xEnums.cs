using framework_business;

/// <summary>Enumerations named from the global namespace; the values are those of pNums.</summary>
public static class xEnums
{
    /// <summary>Grid edit type (surfaceGridEditTypeId): 1 form, 2 row, 3 whole grid.</summary>
    public enum oGridEditType
    {
        GridOnly = (int)pNums.SurfaceGridEditType.Grid
    }

    /// <summary>Field type (surfaceFieldTypeId).</summary>
    public enum oSurfaceFieldType
    {
        DebtorsNoteGrid = 1006
    }

    /// <summary>User type (oUser.userType): 1 end user, 2 staff, 3 senior staff, 4 administrator, 5 mimic.</summary>
    public enum oUserType
    {
        User = (int)pNums.UserType.Mimic
    }
}
