/*
 * Loads the resource files the programs depend on into shared objects: the product database, the
 * memory layout mapping, DALI gear features and, on request, the .edb product database. Each Init
 * method looks up its file through ProgramHelper.FindResourcesPath. If the file is missing, it
 * prints an error and returns false; otherwise it returns the loader's result. The constructor
 * runs the mapping, product and DALI loads once and ignores their results, so callers such as
 * InfoProgram call the Init methods again to check for success.
 */
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Utils;

namespace NORMEMEX.Common.Programs
{
    public class ProgramInitializer
    {

        public ProductFeatures ProductFeatures { get; set; }

        public MemoryLayoutMapping MemLayoutMappingInstance { get; set; }

        public Product.ProductDALIGears ProductDALIGears { get; set; }


        private readonly string PRODUCTS_DATABASE_PATH = "data-products.emf";

        private readonly string PRODUCTS_E_DATABASE_PATH = "Products.edb";

        private readonly string ADDRESS_MAPS_PATH = "data-maps.emf";

        private readonly string DALI_GEAR_FEATURES_PATH = "data-features.emf";

        /// <summary>
        /// The target objects are created first because each Init method loads into them. Load
        /// results are discarded here, so a new instance may hold partly loaded data.
        /// </summary>
        public ProgramInitializer()
        {
            MemLayoutMappingInstance = new MemoryLayoutMapping();
            ProductFeatures = new ProductFeatures();
            ProductDALIGears = new Product.ProductDALIGears();

            InitMapping();
            InitProductDB();
            InitDALIFeatures();
        }

        private void DisplayUnstatisfied()
        {
            LogHelper.PrintError("Current Runtime Envirement is unsatisfied to excute the Program.");
        }

        public bool InitDALIFeatures()
        {
            var featuresPath = ProgramHelper.FindResourcesPath(DALI_GEAR_FEATURES_PATH);
            // An empty string is FindResourcesPath's not-found signal; the other Init methods use
            // the same check.
            if (featuresPath.Length == 0)
            {
                DisplayUnstatisfied();
                return false;
            }

            bool ret = ProductDALIGears.Load(featuresPath);
            return ret;
        }

        public bool InitMapping()
        {
            var mappingPath = ProgramHelper.FindResourcesPath(ADDRESS_MAPS_PATH);
            if (mappingPath.Length == 0)
            {
                DisplayUnstatisfied();
                return false;
            }

            bool ret = MemLayoutMappingInstance.Load(mappingPath);
            return ret;
        }

        /// <summary>
        /// Loads Products.edb into the same ProductFeatures instance through LoadEdb. The
        /// constructor never calls this method.
        /// </summary>
        public bool InitProductEDB()
        {
            var productDBPath = ProgramHelper.FindResourcesPath(PRODUCTS_E_DATABASE_PATH);
            if (productDBPath.Length == 0)
            {
                DisplayUnstatisfied();
                return false;
            }

            bool ret = ProductFeatures.LoadEdb(productDBPath);
            return ret;
        }

        public bool InitProductDB()
        {
            var productDBPath = ProgramHelper.FindResourcesPath(PRODUCTS_DATABASE_PATH);
            if (productDBPath.Length == 0)
            {
                DisplayUnstatisfied();
                return false;
            }

            bool ret = ProductFeatures.Load(productDBPath);
            return ret;
        }
    }
}
