/*
 * Keeps product ID strings as constants and maps each one to a display name.
 */
namespace QuabeTix.Backup.Schema
{
    public static class ProductsID
    {
        public const string ContabilidadID = "A8DCA8B9-D656-425C-A5B2-CFCDD9A1259D";
        public const string ComercialID = "38F8AE8E-002F-437B-A784-8D36F4BDC5A0";
        public const string ComercialSPID = "EC1D84CC-5D4B-4BEB-B4DB-BBFAEFF25086";
        public const string NominasID = "56BFFC14-1C2E-42E2-A826-31886DDAECB9";
        public const string FacturacionID = "ECE35D47-2BC1-4482-BB41-A1E39D5C1676";
        /// <summary>
        /// Some constants are lowercase and others uppercase, so callers must pass the exact casing
        /// stored here.
        /// </summary>
        public const string TheotherfileID = "e66012e2-4398-44a1-8009-eaa11cd32183";
        public const string AdminPAQID = "ECE35D47-2BC1-4482-BB41-A1E39D5C1677";

        public const string BDGenerales = "64ce27fa-a622-4662-88ae-989a6d443668";

        public const string ADD = "30e8ac1d-5625-4320-87dc-0033391f9370";

        /// <summary>
        /// The switch compares exact strings, so case matters.
        /// Guid.Parse(ContabilidadID).ToString() yields the lowercase form, which fails the
        /// uppercase case label and returns "Producto inválido". Unknown or null IDs also fall to
        /// the default case instead of throwing.
        /// </summary>
        public static string GetProductName(string productId)
        {
            switch (productId)
            {
                case ContabilidadID: return "BriteVex® Contabilidad / Bancos";
                case ComercialID: return "BriteVex® Comercial Premium";
                case ComercialSPID: return "LORLEREL i® COMERCIAL START PRO";
                case FacturacionID: return "BriteVex® Factura Electrónica";
                case NominasID: return "BriteVex® Nóminas";
                case TheotherfileID: return "BriteVex® Archivos Nube";
                case AdminPAQID: return "BriteVex® AdminPAQ";
                case BDGenerales: return "BriteVex® BD Generales";
                case ADD: return "BriteVex® ADD";
                default: return "Producto inválido";
            }
        }
    }
}
