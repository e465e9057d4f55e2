using System;

namespace DM2WebLib
{
    /// <summary>
    /// There are multiple implementations of XMLBuilder
    /// and ParseXML across the classes driving the DM2
    /// Search space.  We will encapsulate all the
    /// QueryParsing in an IDMQuery Interface and all
    /// the query building in an IQueryBuilder Interface
    /// </summary>
    /// 

    /// <summary>
    ///  Interface used to parse Xml  
    /// </summary>
    public interface IXMLParser
    {
        /// <summary>
        /// The object is passed by ref, so the parser can replace the caller's instance. The return
        /// value reports whether parsing succeeded.
        /// </summary>
        bool ParseXML(string xmlString, ref object thisObjectInstance);
    }

    /// <summary>
    ///  Interface used to easily abstract the Xml Builders  
    /// </summary>
    public interface IXMLBuilder
    {
        string BuildXML(IdmQueryBase queryStructure);

        string BuildXML(IdmResultSetBase resultStructure);
    }

    /// <summary>
    /// Interface IdmBase must be implemented
    /// by all idmXmlStructures in order for them to allow building of Xml Structures
    /// </summary>
    public interface IdmQueryBase
    {
        bool AddQueryStructure(IdmQueryBase queryStructure);

        bool ModifyQueryStructure(IdmQueryBase queryStructure);

        string BuildQueryXML();

        bool ParseXML(String xmlText);
    }

    /// <summary>
    /// Result nodes are found by their type string. GetNodeList returns every match and GetNode
    /// returns one.
    /// </summary>
    public interface IdmResultSetBase
    {
        bool AddResultStructure(IdmResultSetBase resultStructure);

        string BuildXML();

        IdmResultSetBase GetNode(string nodeTypeString);

        IdmResultSetBase[] GetNodeList(string nodeTypeString);
    }
}
