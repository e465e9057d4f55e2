// The download-center messages of the product's AppMsg library that 066 DM2WebDB uses;
// members are added as 066's bodies read them.
using System.Collections.Generic;
using System.Xml.Serialization;
using CommonMsg;

namespace AppMsg
{
    /// <summary>
    /// With no explicit values, CATEGORY is 0 and SUBCATEGORY is 1. As an XML attribute the
    /// serializer writes the member name, not the number, so renaming a member changes what is
    /// sent.
    /// </summary>
    public enum DCEntityType { CATEGORY, SUBCATEGORY }

    /// <summary>
    /// The members take 0 to 3 in order: SUCESS 0, PARTIALSUCCESS 1, FAILURE 2, ERROR 3. Inserting
    /// a member shifts the number of every member after it.
    /// </summary>
    public enum DCOperationResult { SUCESS, PARTIALSUCCESS, FAILURE, ERROR }

    /// <summary>The attribute a saved lookup entity gets: 2 when it is added, 4 when deleted.</summary>
    public enum AttributeOperationType { ADDITEM = 2, DELETEITEM = 4 }

    /// <summary>Error codes of a download-center request that cannot be carried out.</summary>
    public enum ReturnCode { INVALIDPARAMETER = 1, DESERIALIZEXMLERROR }

    /// <summary>
    /// One category or subcategory row, told apart by entityType. attribute is a plain int, so an
    /// AttributeOperationType needs a cast to store: (int)AttributeOperationType.DELETEITEM gives
    /// 4. Properties marked XmlAttribute become attributes of the element, while errorDetail
    /// becomes a child element.
    /// </summary>
    [System.SerializableAttribute()]
    public class DCLookupEntity
    {
        [XmlAttribute] public int id { get; set; }
        [XmlAttribute] public string name { get; set; }
        [XmlAttribute] public string description { get; set; }
        [XmlAttribute] public int attribute { get; set; }
        [XmlAttribute] public DCEntityType entityType { get; set; }
        public GenericResp errorDetail { get; set; }
    }

    /// <summary>
    /// A subcategory sent on its own, with categoryId beside its own id. Unlike DCLookupEntity it
    /// has no entityType.
    /// </summary>
    [System.SerializableAttribute()]
    public class DCSubCategory
    {
        [XmlAttribute] public int id { get; set; }
        [XmlAttribute] public int categoryId { get; set; }
        [XmlAttribute] public string name { get; set; }
        [XmlAttribute] public string description { get; set; }
        [XmlAttribute] public int attribute { get; set; }
        public GenericResp errorDetail { get; set; }
    }

    /// <summary>
    /// operation is a CommonMsg.OperationType and is written by member name, such as DELETE.
    /// entitiesToSave becomes a sequence of child elements, one for each entity.
    /// </summary>
    [System.SerializableAttribute()]
    public class DCSaveLookupEntityReq
    {
        [XmlAttribute] public OperationType operation { get; set; }
        public List<DCLookupEntity> entitiesToSave { get; set; }
    }

    /// <summary>
    /// Returns the same list type with one overall result, while each entity keeps its own
    /// errorDetail.
    /// </summary>
    [System.SerializableAttribute()]
    public class DCSaveLookupEntityResp
    {
        [XmlAttribute] public DCOperationResult result { get; set; }
        public List<DCLookupEntity> entitiesToSave { get; set; }
    }

    /// <summary>
    /// Unlike the lookup-entity request and reply pair, one class carries both operation and result
    /// for subcategories.
    /// </summary>
    [System.SerializableAttribute()]
    public class DCSaveSubCategoriesMsg
    {
        [XmlAttribute] public OperationType operation { get; set; }
        [XmlAttribute] public DCOperationResult result { get; set; }
        public List<DCSubCategory> subCategories { get; set; }
    }

    /// <summary>
    /// createdTime and modifiedTime are longs. Extra settings travel as name/value pairs in
    /// extraPropContainer.
    /// </summary>
    [System.SerializableAttribute()]
    public class DCPackage
    {
        [XmlAttribute] public int packageId { get; set; }
        [XmlAttribute] public long createdTime { get; set; }
        [XmlAttribute] public long modifiedTime { get; set; }
        [XmlAttribute] public string packageIconFileName { get; set; }
        public DCProperties extraPropContainer { get; set; }
        public GenericResp errorDetail { get; set; }
    }

    /// <summary>
    /// Each XML attribute takes the property's own name, respositoryName included, so renaming a
    /// property here changes the name on the wire. The password travels as a string in
    /// encodedPassword.
    /// </summary>
    [System.SerializableAttribute()]
    public class DCPackageRepository
    {
        [XmlAttribute] public int repositoryId { get; set; }
        [XmlAttribute] public string respositoryName { get; set; }
        [XmlAttribute] public string domainAndUserName { get; set; }
        [XmlAttribute] public string encodedPassword { get; set; }
        [XmlAttribute] public string networkPath { get; set; }
        [XmlAttribute] public int clientId { get; set; }
        [XmlAttribute] public string virtualPath { get; set; }
        [XmlAttribute] public int serverType { get; set; }
        public DCProperties extraProperties { get; set; }
        public GenericResp errorDetail { get; set; }
    }

    [System.SerializableAttribute()]
    public class DCProperties
    {
        public List<DCArgNameValue> extraProperties { get; set; }
    }

    /// <summary>
    /// Eleven bool flags and a packageId, all written as attributes. A flag left unset serializes
    /// as false.
    /// </summary>
    [System.SerializableAttribute()]
    public class DCGetDataToCreatePackageReq
    {
        [XmlAttribute] public bool getListOfUsers { get; set; }
        [XmlAttribute] public bool getListOfGroups { get; set; }
        [XmlAttribute] public bool getCategories { get; set; }
        [XmlAttribute] public bool getSubCategories { get; set; }
        [XmlAttribute] public bool getPlatforms { get; set; }
        [XmlAttribute] public bool getDownloadTypes { get; set; }
        [XmlAttribute] public bool getProductVersions { get; set; }
        [XmlAttribute] public bool getRecutNumbers { get; set; }
        [XmlAttribute] public bool getVendors { get; set; }
        [XmlAttribute] public bool getServerTypes { get; set; }
        [XmlAttribute] public bool getDownloadedPackageUsers { get; set; }
        [XmlAttribute] public int packageId { get; set; }
    }

    /// <summary>
    /// The reply holds only errorDetail.
    /// </summary>
    [System.SerializableAttribute()]
    public class DCGetDataToCreatePackageResp
    {
        public GenericResp errorDetail { get; set; }
    }

    /// <summary>
    /// One name/value pair with both parts as strings; DCProperties keeps a list of these.
    /// </summary>
    [System.SerializableAttribute()]
    public class DCArgNameValue
    {
        [XmlAttribute] public string name { get; set; }
        [XmlAttribute] public string value { get; set; }
    }

    /// <summary>
    /// Same shape as CVGuiDataContract.GenericResp but a separate type in another namespace, so
    /// code importing both namespaces must qualify the name.
    /// </summary>
    [System.SerializableAttribute()]
    public class GenericResp
    {
        [XmlAttribute] public int errorCode { get; set; }
        [XmlAttribute] public string errorMessage { get; set; }
    }
}
