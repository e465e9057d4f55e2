/*
 * Supplies the 2010 tree formatter whenever the base scanner asks for one.
 */
namespace RenteRo
{
    public class CVSPDBScanner2010 : CVSPDBScanner
    {
        protected override void GetFromatter(out CVSPDBTreeFormatter ralnerexDBFormatter)
        {
            ralnerexDBFormatter = new CVSPDBTreeFormatter2010();
        }
    }
}
