/*
 * Holds the SQL text templates that RALNEREXRbsSqlWrapper fills with string.Format and runs
 * against the content database, so placeholder numbers and returned column names must stay in step
 * with that class. Each template starts with USE [{0}], where {0} is the content database name
 * with any "]" doubled by EscapedContentDB. GetRBSPath fills K_GetRbsStoreLocation with
 * K_CV_RBS_ID as {1} and accepts only a result of exactly one row. FetchOwnerGroupMembership fills
 * K_GetOwnerGroupMembership with the site id as {1}, with quotes doubled, and a parsed integer
 * user id as {2}, then reads the Title column of each row.
 */
using System;
using System.Linq;
namespace LorleVo
{
    /// <summary>
    /// K_GetItemExportMetadataUsingBlobID takes {1} as a comma list of 0x hex literals that
    /// FetchBlobItemInfo has checked one by one. It first copies the matching internal blob rows
    /// into a table variable. It then reads the Version row whose VersionId matches a fixed GUID. A
    /// value starting with '15' joins DocStreams and DocsToStreams by level; any other value joins
    /// AllDocStreams by internal version. The ELSE belongs to the inner IF, so a NULL version runs
    /// neither select. Both branches return the columns FetchBlobItemInfo reads by name, with
    /// Version defaulting to '1.0'.
    /// </summary>
    public class RALNEREXRbsQueries
    {
        /// <summary>
        /// K_CV_RBS_ID is the constant which is used for discovering the RBS store location for the content dbs.
        /// </summary>
        public static string K_CV_RBS_ID = "CV_SP_RBS_Provider_D8E2DBDF-17BD-4A98-8425-7F6C577134B0";
        /// <summary>
        /// K_GetRbsStoreLocation - Select the store location from the mssqlrbs database..
        /// </summary>
        public static string K_GetRbsStoreLocation =
                    @"USE [{0}]
select blob_store_location from mssqlrbs.rbs_blob_stores Where blob_store_name = '{1}'
 

"
;
        /// <summary>
        /// K_GetItemExportMetadataUsingBlobID - Select metatinfo given the store guids.
        /// </summary>
        public static string K_GetItemExportMetadataUsingBlobID =
                    @"USE [{0}]
declare @lt_RBS_Temp table
(
store_blob_id    varbinary(255),
blob_number	  bigint,
collection_id	int
)

insert into @lt_RBS_Temp
select store_blob_id, blob_number, collection_id from mssqlrbs_resources.rbs_internal_blobs
where store_blob_id in ({1})

declare @Version nvarchar(64) 
set @Version = (select Version from Versions where VersionId = '6333368D-85F0-4EF5-8241-5252B12B2E50') 
if (@Version is not NULL) 
if (@Version like '15%') 
BEGIN 
declare @lt_RBS_Temp_2 table
(
Store_blob_id    varbinary(255),
SiteId   uniqueidentifier,
Id	  uniqueidentifier,
Partition	  tinyint,
level	tinyint,
BSN		  bigint
)

insert into @lt_RBS_Temp_2
select Rbs.Store_blob_id, DS.SiteId, DS.DocId, DS.Partition, DTS.Level, DS.BSN from @lt_RBS_Temp Rbs
inner join DocStreams DS with (READUNCOMMITTED) ON 
DS.RBSId = mssqlrbs.rbs_fn_get_blob_id(Rbs.collection_id, Rbs.blob_number) 

inner join DocsToStreams DTS with (READUNCOMMITTED) ON 
DTS.SiteId = DS.SiteId and DTS.DocId = DS.DocId and DTS.Partition = DS.Partition and DTS.BSN = DS.BSN 
select Rbs_2.store_blob_id, Rbs_2.SiteId, Rbs_2.Id, ISNULL(AUD.tp_UIVersionString, '1.0') Version,
AD.WebId, AD.DirName, Ad.LeafName, isnull(AUD.tp_Created, AD.TimeCreated) TimeCreated, isnull(AUD.tp_Modified, AD.TimeLastModified) TimeModified,
isnull((CASE WHEN AUD.tp_isCurrentVersion = 1 then AD.Size else ADV.Size end), AD.Size) Size,
UIA.tp_Login author, UIE.tp_Login editor, UIA.tp_ID from @lt_RBS_Temp_2 Rbs_2
left outer join AllDocs AD with (READUNCOMMITTED) ON RBS_2.SiteId = AD.SiteId and Rbs_2.Id = AD.Id and Rbs_2.level = Ad.Level
left outer join AllDocVersions ADV with (READUNCOMMITTED) on Rbs_2.Id = ADV.Id and Rbs_2.level = ADV.Level
left outer join AllUserData AUD with (READUNCOMMITTED) on AUD.tp_DocId = Rbs_2.Id and (AUD.tp_UIVersion = AD.UIVersion or AUD.tp_UIVersion = ADV.UIVersion)
left outer join UserInfo UIA with (READUNCOMMITTED) on UIA.tp_siteId = Rbs_2.SiteId AND UIA.tp_id = AUD.tp_Author 
left outer join UserInfo UIE with (READUNCOMMITTED) on UIE.tp_siteId = Rbs_2.SiteId AND UIE.tp_id = AUD.tp_Editor 

END ELSE 
BEGIN 
declare @lt_RBS_Temp_3 table
(
SiteId   uniqueidentifier,
Store_blob_id    varbinary(255),
Id	  uniqueidentifier,
InternalVersion	int
)

insert into @lt_RBS_Temp_3
select ADS.SiteId, Rbs.Store_blob_id, ADS.Id, ADS.InternalVersion from @lt_RBS_Temp Rbs
inner join AllDocStreams ADS with (READUNCOMMITTED) ON 
ADS.RBSId = mssqlrbs.rbs_fn_get_blob_id(Rbs.collection_id, Rbs.blob_number) 

select Rbs_2.SiteId, Rbs_2.store_blob_id, Rbs_2.Id, ISNULL(AUD.tp_UIVersionString, '1.0') Version,
AD.WebId, AD.DirName, Ad.LeafName, isnull(AUD.tp_Created, AD.TimeCreated) TimeCreated, isnull(AUD.tp_Modified, AD.TimeLastModified) TimeModified,
isnull((CASE WHEN AUD.tp_isCurrentVersion = 1 then AD.Size else ADV.Size end), AD.Size) Size,
UIA.tp_Login author, UIE.tp_Login editor, UIA.tp_ID from @lt_RBS_Temp_3 Rbs_2
left outer join AllDocs AD with (READUNCOMMITTED) ON Rbs_2.Id = AD.Id and Rbs_2.internalversion = Ad.InternalVersion
left outer join AllDocVersions ADV with (READUNCOMMITTED) on Rbs_2.Id = ADV.Id and Rbs_2.internalversion = ADV.InternalVersion
left outer join AllUserData AUD with (READUNCOMMITTED) on AUD.tp_DocId = Rbs_2.Id and (AUD.tp_UIVersion = AD.UIVersion or AUD.tp_UIVersion = ADV.UIVersion)
left outer join UserInfo UIA with (READUNCOMMITTED) on UIA.tp_siteId = Rbs_2.SiteId AND UIA.tp_id = AUD.tp_Author 
left outer join UserInfo UIE with (READUNCOMMITTED) on UIE.tp_siteId = Rbs_2.SiteId AND UIE.tp_id = AUD.tp_Editor 

END 
 

"
;

        /// <summary>
        /// K_GetOwnerGroupMembership - Query the database and get the group membership information for the userId
        /// </summary>
        public static String K_GetOwnerGroupMembership =
                    @"USE [{0}]
declare @SiteId uniqueidentifier
declare @Id int
set @SiteId = '{1}'
set @Id = {2}
SELECT 
G1.Title 
FROM
TVF_GroupMembership_Member(@SiteId, @Id) AS GM
CROSS APPLY
TVF_Groups_PK(GM.SiteId, GM.GroupId) AS G1
CROSS APPLY
TVF_UserInfo_PK(G1.SiteId, G1.Owner) AS UserInfo
WHERE
G1.OwnerIsUser = 1
UNION ALL
SELECT 
G1.Title 
FROM
TVF_GroupMembership_Member(@SiteId, @Id) AS GM
CROSS APPLY
TVF_Groups_PK(GM.SiteId, GM.GroupId) AS G1
CROSS APPLY
TVF_Groups_PK(G1.SiteId, G1.Owner) AS G2
WHERE
G1.OwnerIsUser = 0
 

"
;
    }
}
