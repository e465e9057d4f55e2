using System;
using System.IO;
using System.Xml;
using GALLANIX.Moss.RecordRepository;
using GALLANIX.Moss.RecordRepository.RecordsRepository;
using ManagedLogging;
using Pelvevel.MOSS.RecordsManagement;

namespace AgentHost
{
    using Pelvevel.Utils;

    /// <summary>
    /// The search and compliance console's libraries. 056: the SQL functions SQL Server calls in
    /// its CLR host, called here with the same arguments. 014: a records-center submission and the
    /// reading of a list schema's columns that goes before it.
    /// </summary>
    public static class ConsoleCommands
    {
        private static bool Usage(string[] args, int count, string usage)
        {
            if (args.Length >= count) return false;
            Console.Error.WriteLine("usage: AgentHost " + usage);
            return true;
        }

        private static int Print(string result)
        {
            Console.WriteLine(result ?? "(null)");
            return result == null ? 1 : 0;
        }

        // ---- 056 UserDefinedFunctions ----

        /// <summary>udf-resultitem-to9 &lt;resultItemId&gt; &lt;xmlFile&gt;: ConvertResultItemXMLTo900XML.</summary>
        public static int ResultItemTo9(string[] args)
        {
            if (Usage(args, 2, "udf-resultitem-to9 <resultItemId> <xmlFile>")) return 2;
            return Print(UserDefinedFunctions.ConvertResultItemXMLTo900XML(args[0], File.ReadAllText(args[1])));
        }

        /// <summary>udf-legalhold-to9 &lt;xmlFile&gt;: ConvertLegalHoldMetaDataXMLTo900XML.</summary>
        public static int LegalHoldTo9(string[] args)
        {
            if (Usage(args, 1, "udf-legalhold-to9 <xmlFile>")) return 2;
            return Print(UserDefinedFunctions.ConvertLegalHoldMetaDataXMLTo900XML(File.ReadAllText(args[0])));
        }

        /// <summary>udf-owner &lt;from&gt; &lt;lnks&gt; &lt;filePath&gt; &lt;getMailOwner&gt;: GetOwnerField.</summary>
        public static int Owner(string[] args)
        {
            if (Usage(args, 4, "udf-owner <from> <lnks> <filePath> <getMailOwner>")) return 2;
            return Print(UserDefinedFunctions.GetOwnerField(args[0], args[1], args[2], args[3]));
        }

        /// <summary>udf-xmlchars encode|decode &lt;text&gt;: Encode/DecodeInvalidXMLCharsHelper.</summary>
        public static int XmlChars(string[] args)
        {
            if (Usage(args, 2, "udf-xmlchars encode|decode <text>")) return 2;
            return Print(args[0] == "decode" ? UserDefinedFunctions.DecodeInvalidXMLCharsHelper(args[1]) : UserDefinedFunctions.EncodeInvalidXMLCharsHelper(args[1]));
        }

        // ---- 014 records center ----

        /// <summary>
        /// records-submit &lt;serviceUrl&gt; &lt;file&gt; &lt;recordRouting&gt; &lt;sourceUrl&gt; &lt;user&gt; [name=value ...]:
        /// sends the file to the records center's officialfile.asmx with the given properties.
        /// </summary>
        public static int RecordsSubmit(string[] args)
        {
            if (Usage(args, 5, "records-submit <serviceUrl> <file> <recordRouting> <sourceUrl> <user> [name=value ...]")) return 2;
            RecordsRepository repository = new RecordsRepository();
            repository.Url = args[0];
            repository.UseDefaultCredentials = true;
            RecordsRepositoryProperty[] properties = new RecordsRepositoryProperty[args.Length - 5];
            for (int i = 5; i < args.Length; i++)
            {
                string[] pair = args[i].Split(new char[] { '=' }, 2);
                properties[i - 5] = new RecordsRepositoryProperty { Name = pair[0], Type = "Text", Value = pair.Length > 1 ? pair[1] : "" };
            }
            try
            {
                return Print(repository.SubmitFile(File.ReadAllBytes(args[1]), properties, args[2], args[3], args[4]));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.GetBaseException().Message);
                return 1;
            }
        }

        /// <summary>
        /// records-fields &lt;listSchemaXmlFile&gt;: reads each Field of a list schema (the Lists service's
        /// GetList answer) and prints the required columns a content type must carry.
        /// </summary>
        public static int RecordsFields(string[] args)
        {
            if (Usage(args, 1, "records-fields <listSchemaXmlFile>")) return 2;
            XmlDocument doc = new XmlDocument();
            doc.Load(args[0]);
            MOSSHelper helper = new MOSSHelper();
            ManagedLogger logger = new ManagedLogger(true);
            foreach (XmlNode node in doc.GetElementsByTagName("Field"))
            {
                bool required = false;
                Field field = new Field();
                bool create = helper.ParseFieldNode(node, ref required, ref field, logger);
                if (required)
                    Console.WriteLine(field.Name + "\t" + field.Type + "\t" + field.CVType + "\t" + (create ? "create" : "skip"));
            }
            return 0;
        }
    }
}
