namespace SelreTix
{
    public unsafe partial class CVJobCtrlGUIAPIManaged
    {
        /// <summary>
        /// Deletes the native API object once; the pointer is cleared so a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_pCVJobCtrlGUIApi != null)
            {
                CVJobCtrlGUIAPI.Delete(m_pCVJobCtrlGUIApi);
                m_pCVJobCtrlGUIApi = null;
            }
        }
    }
}
