// Stands in for the product's mixed password library (CVSPManagedLibNameSpace.CVManagedPwd). The stored passwords
// are encrypted by the product's native cipher, which is not in this tree, so no password can be decrypted here:
// a caller that hands one in gets the error that the missing native module would give.
using System;

namespace CVSPManagedLibNameSpace
{
    public class CVManagedPwd
    {
        public void DecryptText(string encryptedText, ref string plainText)
        {
            throw new DllNotFoundException("The native password library that decrypts stored passwords is not installed.");
        }
    }
}
