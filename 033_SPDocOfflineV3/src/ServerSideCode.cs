// ServerSideCode.cs : the server templates of the lists that GetFilesInList names in its own way. A value is
// compared with a list's m_nServerTemplate, so the members take the list template ids of SPDirectDip where one
// names the same kind of list; the kinds that no template id names get values no list has.

using SPDirectDip;

namespace SPDocOfflineV3
{
	public enum ServerSideCode
	{
		SPDocument = CvSPListTemplateType.DocumentLibrary,
		SPPicture = CvSPListTemplateType.PictureLibrary,
		SPLinks = CvSPListTemplateType.Links,
		SPAnnouncements = CvSPListTemplateType.Announcements,
		SPXmlForm = CvSPListTemplateType.XMLForm,
		SPForm = -2,
		SPHTMLForm = -3,
		SPDoclibSMT = -4
	}
}
