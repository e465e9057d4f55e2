/*
 * Reads the WebConsoleUrl setting from an app.config in the page's folder and hands it to the
 * browser as a JavaScript variable named src; if the setting is absent, the page emits no script.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System;
using System.Configuration;
using System.Web.UI.WebControls;

namespace PeldaVel.Layouts.PeldaVel
{
    public class GarvaRio : LayoutsPageBase
    {
        private void Page_Load(object sender, EventArgs e)
        {
            // MapPath(".") gives the physical folder of this page, so the config file must sit
            // beside GarvaRio.aspx.
            string workFolder = Server.MapPath(".") + "\\app.config";
            ExeConfigurationFileMap configFile = new ExeConfigurationFileMap { ExeConfigFilename = workFolder };
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
            var url = "";
            var isFound = false;
            foreach (var key in config.AppSettings.Settings)
            {
                var setting = (KeyValueConfigurationElement)key;
                if (setting.Key == "WebConsoleUrl")
                {
                    isFound = true;
                    url = setting.Value;
                }
            }
            // The key match above is case-sensitive, and without a match nothing is registered.
            if (isFound == false) return;
            string script = string.Format("var src = '{0}';", url);
            if (!this.ClientScript.IsClientScriptBlockRegistered("myScript"))
            {
                this.ClientScript.RegisterClientScriptBlock(typeof(GarvaRio), "myScript", script, true);
            }
        }

    }
}
