/*
 * Pairs a feature's name with its type string, as a value type.
 */
using System;
using System.Collections.Generic;

namespace NORMEMEX.Common.Product
{
    public struct FeatureJsonIdent
    {
        public string name { get; set; }

        public string type { get; set; }
    }
}
