/*
 * Declares two value-only enums: the column order of a package repository record, and codes 1 to 4
 * for how a lookup entity was saved or soft-deleted.
 */
using System;

namespace DM2WebDB.DownloadCenter
{
    public enum PackageRepositoryColumns { 
        PackageRepositoryId,
        ClientId,
        NetworkPath,
        DomainUserName,
        Password,
        RepositoryName,
        CreatedBy,
        Attribute,
        CreateTime,
        ModifiedTime,
        ExtraProperties,
	    VirtualPath,
	    RepositoryType
    }
    public enum DCLookupEntityAttribute
    {
        SystemSaved = 1,
        AdminSaved = 2,
	    EdgeUserSaved = 3,
	    SoftDeleted = 4
    }
}
