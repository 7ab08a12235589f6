/*
 * Wraps one settable ProductIdentModel, with no logic or validation of its own.
 */
using NORMEMEX.Common.Products.Interface;

namespace NORMEMEX.Common.Products
{
    public class Product
    {
        public ProductIdentModel IdentModel {get; set;}
    }
}
