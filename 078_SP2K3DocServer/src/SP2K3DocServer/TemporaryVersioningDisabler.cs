/*
 * Turns off versioning and minor versions on a SharePoint document library for the lifetime of an
 * object and puts the captured settings back on Dispose. The constructor records both flags and
 * disables at once, so the expected use is a using block around work that must not create
 * versions. Restoring happens only through an explicit Dispose, not from the finalizer.
 */
using System;
using Microsoft.SharePoint;

using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebPartPages;

namespace SP2K3DocServer
{
    public class TemporaryVersioningDisabler : IDisposable
    {
        protected SPDocumentLibrary spDocumentLibrary;
        protected bool bEnableVersioning;
        protected bool bEnableMinorVersions;
        bool bDisabled; //true if we actually went ahead and disabled it.

        private bool is_disposed = false;

        /// <summary>
        /// Captures the original flags before Disable changes them; these captured values are what
        /// EnableBack restores.
        /// </summary>
        public TemporaryVersioningDisabler(SPDocumentLibrary docLib)
        {
            spDocumentLibrary = docLib;
            bEnableVersioning = spDocumentLibrary.EnableVersioning;
            bEnableMinorVersions = spDocumentLibrary.EnableMinorVersions;
            Disable();
        }
        private TemporaryVersioningDisabler()
        {
            bEnableVersioning = false;
        }

        /// <summary>
        /// When called from the finalizer with disposing false, nothing is restored and is_disposed
        /// stays false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.is_disposed)
            {
                if (disposing)
                {
                    EnableBack();
                    this.is_disposed = true;
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);

            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Finalizer
        ~TemporaryVersioningDisabler()
        {
            Dispose(false);
        }

        //Properties:
        public SPDocumentLibrary DocumentLibrary
        {
            get { return spDocumentLibrary; }
            set { spDocumentLibrary = value; }
        }
        public bool Disabled
        {
            get { return bDisabled; }
        }


        public int Disable()
        {
            bool o;
            return Disable(out o);
        }
        /// <summary>
        /// Acts only if versioning was on when captured; if it was off, the library is left
        /// untouched even when minor versions are on. Always returns 0.
        /// </summary>
        public int Disable(out bool bPreviouslyEnabled)
        {
            bPreviouslyEnabled = false;
            if (bEnableVersioning)
            {
                bPreviouslyEnabled = true;
                spDocumentLibrary.EnableVersioning = false;
                spDocumentLibrary.EnableMinorVersions = false;
                bDisabled = true;
                spDocumentLibrary.Update();
            }
            return 0;
        }

        /// <summary>
        /// Compares the library's current flags with the captured ones and sets only those that
        /// differ, calling Update only if at least one changed; for example, captured true/true
        /// after disabling gives two changes and one Update.
        /// </summary>
        private int EnableBack()
        {
            //if disabled, 
            //re-enable them.
            bool bChanged = false;
            if (bEnableVersioning != spDocumentLibrary.EnableVersioning)
            {
                spDocumentLibrary.EnableVersioning = bEnableVersioning;
                bChanged = true;
            }
            if (spDocumentLibrary.EnableMinorVersions != bEnableMinorVersions)
            {
                spDocumentLibrary.EnableMinorVersions = bEnableMinorVersions;
                bChanged = true;
            }
            if (!bChanged) { return 0; }
            spDocumentLibrary.Update();
            return 0;
        }
    }
}
