namespace PrideZa.Requirements {
    // The requirement-type enum of Requirements.xml that SPRequirement refers to; no caller reads its values.
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-requirements-schema")]
    public enum SPRequirementObjectType {
    }
}
