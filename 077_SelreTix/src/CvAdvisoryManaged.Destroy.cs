namespace SelreTix
{
    // Release of the native advisory objects: DestroyMethod clears the pointer so a second call
    // does nothing; FinalizeMethod (finalizer path) leaves it set and relies on running once.
    public partial class CvAdvisoryManaged
    {
        unsafe void DestroyMethod()
        {
            if (m_pAdv != null)
            {
                delete(m_pAdv);
                m_pAdv = null;
            }
        }

        unsafe void FinalizeMethod()
        {
            if (m_pAdv != null)
            {
                delete(m_pAdv);
            }
        }
    }

    public partial class CvAdvisoryListManaged
    {
        unsafe void DestroyMethod()
        {
            if (m_pAdvList != null)
            {
                delete(m_pAdvList);
                m_pAdvList = null;
            }
        }

        unsafe void FinalizeMethod()
        {
            if (m_pAdvList != null)
            {
                delete(m_pAdvList);
            }
        }
    }

    public partial class CvSyncClientAdvisoryManaged
    {
        unsafe void DestroyMethod()
        {
            if (m_pSyncAdv != null)
            {
                delete(m_pSyncAdv);
                m_pSyncAdv = null;
            }
        }

        unsafe void FinalizeMethod()
        {
            if (m_pSyncAdv != null)
            {
                delete(m_pSyncAdv);
            }
        }
    }
}
