/*
 * Keeps the debug wrapper passed to the most recently constructed Logger in a static field, so
 * instance() returns it from anywhere; before any construction it returns null.
 */
using DM2WebLib;

namespace CVSearchAndDBWrapper
{
    public class Logger
    {
        private static EvDebugDM2Wrapper m_debugWrapper;

        public Logger(EvDebugDM2Wrapper debugWrapper)
        {

             m_debugWrapper = debugWrapper;

        }   //===========================================
            // Returns pointer to debugWrapper instance
            //===========================================
        public static EvDebugDM2Wrapper instance()
        {

            return (m_debugWrapper);

        }   // instance
    }   // end Logger
}   // end ns
