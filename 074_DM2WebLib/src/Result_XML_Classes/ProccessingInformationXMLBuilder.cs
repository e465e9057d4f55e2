/*
 * Writes a ProccessingInformation as a proccessingInfo element. The summary values become
 * attributes, and each applied bucket name becomes its own appliedBuckets child. Every attached
 * Navigator is then written inside by its own chained builder, so navigator elements nest under
 * the processing element after the bucket entries.
 */
using System;
using System.Xml;


namespace DM2WebLib.Result_XML_Classes
{
    #region  ProcessingInfoXMLBuilder
    
    internal class ProccessingInformationXMLBuilder : dmResultBaseXMLBuilder
    {
         protected override bool CheckCorrectNodeType(IdmResultSetBase resultStructure)
        {
            if ((resultStructure.GetType().ToString()).Equals(typeof(ProccessingInformation).ToString()))
            {
                return true;
            }
            return false;
        }
        
        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteStartElement("proccessingInfo");
            return true;
        }

        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteEndElement();
            return true;
        }

        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
        {
            ProccessingInformation thisStructure = resultStructure as ProccessingInformation;
            if (thisStructure == null)
            {
                return false;
            }

            // QueryId must be non-null here because ToString is called on it; the constructor's
            // empty string meets this.
            xmlw.WriteAttributeString("searchRequestId", thisStructure.QueryId.ToString());
            xmlw.WriteAttributeString("keyWords", thisStructure.KeyWordString);
            xmlw.WriteAttributeString("totalHits", thisStructure.TotalHits.ToString());
            xmlw.WriteAttributeString("sampledHits", thisStructure.SamplingHits.ToString());
            // Written in seconds as a double and formatted by the current culture's ToString; for
            // example, 2500 ms gives 2.5.
            xmlw.WriteAttributeString("timeTakenSeconds", thisStructure.TimeTakenInSeconds.ToString());
            xmlw.WriteAttributeString("fromResultOffset", thisStructure.FromResultOffset.ToString());
            xmlw.WriteAttributeString("pageSize", thisStructure.PageSize.ToString());
            xmlw.WriteAttributeString("searchHint", thisStructure.SearchHint);

            return true;
        }

        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
        {
            ProccessingInformation thisStructure = resultStructure as ProccessingInformation;
            if (thisStructure == null)
            {
                return false;
            }

            if ((thisStructure.AppliedBuckets != null) && (thisStructure.AppliedBuckets.Count > 0))
            {
                // Writes one element per name, holding the name in a val attribute, in list order.
                foreach(string currentBucketString in thisStructure.AppliedBuckets)
                {
                    xmlw.WriteStartElement("appliedBuckets");
                    xmlw.WriteAttributeString("val", currentBucketString);
                    xmlw.WriteEndElement();
                }

            }


            // Null means there are no Navigator children. Since ProccessingInformation treats
            // every child type as optional, that case never throws.
            IdmResultSetBase[] ThisNode = thisStructure.GetNodeList(typeof(Navigator).ToString());
            if (ThisNode == null)
            {
                if (!thisStructure.IsOptionalSubNode(typeof(Navigator)))
                {
                    throw new InvalidOperationException("Node information not right");
                }
            }
            else
            {
                foreach (IdmResultSetBase thisnodespecific in ThisNode)
                {
                    // Entries that are not a Navigator are skipped, and a failing chained build
                    // stops the whole write with false.
                    Navigator thisnode = thisnodespecific as Navigator;
                    if (thisnode != null)
                    {
                        if (!thisnode.BuildChainedXML(ref xmlw))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
    }
    #endregion 
}
