// The download-center messages of the product's AppMsg library that 066 DM2WebDB uses;
// members are added as 066's bodies read them.
namespace AppMsg
{
    public enum DCEntityType { CATEGORY, SUBCATEGORY }

    public enum DCOperationResult { SUCESS, PARTIALSUCCESS, FAILURE, ERROR }

    [System.SerializableAttribute()]
    public class DCLookupEntity
    {
    }

    [System.SerializableAttribute()]
    public class DCSubCategory
    {
    }

    [System.SerializableAttribute()]
    public class DCSaveLookupEntityReq
    {
    }

    [System.SerializableAttribute()]
    public class DCSaveLookupEntityResp
    {
    }

    [System.SerializableAttribute()]
    public class DCSaveSubCategoriesMsg
    {
    }

    [System.SerializableAttribute()]
    public class DCPackage
    {
    }

    [System.SerializableAttribute()]
    public class DCPackageRepository
    {
    }

    [System.SerializableAttribute()]
    public class DCProperties
    {
    }

    [System.SerializableAttribute()]
    public class DCGetDataToCreatePackageReq
    {
    }

    [System.SerializableAttribute()]
    public class DCGetDataToCreatePackageResp
    {
    }

    [System.SerializableAttribute()]
    public class DCArgNameValue
    {
    }

    [System.SerializableAttribute()]
    public class GenericResp
    {
    }
}
