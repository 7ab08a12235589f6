/*
 * Holds a fixed table of DriverType/DriverSubtype pairs and reports whether a given pair is in it.
 * Both IsBLEProduct overloads run the same linear Exists scan over this one static list. One
 * overload takes a ProductIdent and the other takes the two ints. GetBluetoothProducts hands out
 * the list itself. Only the two numbers are compared; ProductModel, currents and flags on the
 * ident are ignored, so any ident carrying a listed pair matches.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Product.Items
{
    public class BLEProductList
    {
        /// <summary>
        /// Every entry has DriverType 1 and sets only the pair, leaving the other ProductIdent
        /// fields at their defaults. Subtypes run from 10 to 65 with gaps: 16, 23, 24, 28 to 30, 40
        /// to 43, 53, 54 and 64 are absent. No subtype repeats.
        /// </summary>
        private static readonly List<ProductIdent> list = new()
        {
             new() { DriverType = 1, DriverSubtype = 10 },   // IOT2000F 
             new() { DriverType = 1, DriverSubtype = 11 },   // IOT2000SF
             new() { DriverType = 1, DriverSubtype = 12 },   // IOT2500F
             new() { DriverType = 1, DriverSubtype = 13 },   // IOT2500SF
             new() { DriverType = 1, DriverSubtype = 14 },   // IOT2500CITY-SF
             new() { DriverType = 1, DriverSubtype = 15 },   // IOT3000SF
             new() { DriverType = 1, DriverSubtype = 17 },   // IOT2000LC48-F
             new() { DriverType = 1, DriverSubtype = 18 },   // IOT2000LC90-F
             new() { DriverType = 1, DriverSubtype = 19 },   // IOT2000LC48-SF
             new() { DriverType = 1, DriverSubtype = 20 },   // IOT2000LC90-SF
             new() { DriverType = 1, DriverSubtype = 21 },   // IOT2500LC48-F
             new() { DriverType = 1, DriverSubtype = 22 },   // IOT2500LC90-F
             new() { DriverType = 1, DriverSubtype = 25 },   // IOT3000LC48-SF
             new() { DriverType = 1, DriverSubtype = 26 },   // IOT2500LC48-SF
             new() { DriverType = 1, DriverSubtype = 27 },   // IOT2500LC90-SF
             new() { DriverType = 1, DriverSubtype = 31 },   // IOT2X500LC24-F
             new() { DriverType = 1, DriverSubtype = 32 },   // FX3-B-CITY24  4CH
             new() { DriverType = 1, DriverSubtype = 33 },   // FX3-B-PRO24   8CH
             new() { DriverType = 1, DriverSubtype = 34 },   // FX3-B-PRO90   4CH
             new() { DriverType = 1, DriverSubtype = 35 },   // FX5-B-CITY90  6CH
             new() { DriverType = 1, DriverSubtype = 36 },   // FX5-B-PRO90   12CH
             new() { DriverType = 1, DriverSubtype = 37 },   // FX5-B-PRO48   12CH
             new() { DriverType = 1, DriverSubtype = 38 },   // FX5-B-CITY48  6CH
             new() { DriverType = 1, DriverSubtype = 39 },   // FX7.5-B-PRO90 4CH
             new() { DriverType = 1, DriverSubtype = 44 },   // YX-PRO60-7W-D4i
             new() { DriverType = 1, DriverSubtype = 45 },   // YX-CITY60-5W-D4i
             new() { DriverType = 1, DriverSubtype = 46 },   // YX-PRO60-10W-D4i                    
             new() { DriverType = 1, DriverSubtype = 47 },   // YX-CITY60-7.5W-D4i           
             new() { DriverType = 1, DriverSubtype = 48 },   // YX-CITY60-10W-D4i            
             new() { DriverType = 1, DriverSubtype = 49 },   // YX-PRO90-5W-D4i              
             new() { DriverType = 1, DriverSubtype = 50 },   // YX-CITY60-14W-D4i             
             new() { DriverType = 1, DriverSubtype = 51 },   // YX-CITY60-20W-D4i             
             new() { DriverType = 1, DriverSubtype = 52 },   // YX-CITY60-30W-D4i             
             new() { DriverType = 1, DriverSubtype = 55 },   // YX7.5-PRO90-50V-6W-D4i               
             new() { DriverType = 1, DriverSubtype = 56 },   // YX7.5-PRO90-50V-13.5W-D4i            
             new() { DriverType = 1, DriverSubtype = 57 },   // YX5-PRO90-50V-10W-D4i           
             new() { DriverType = 1, DriverSubtype = 58 },   // YX3-PRO90-50V-5W-D4i                 
             new() { DriverType = 1, DriverSubtype = 59 },   // YX3-CITY60-50V-4W-D4i                
             new() { DriverType = 1, DriverSubtype = 60 },   // YX3-CITY48-50V-2.5W-D4i              
             new() { DriverType = 1, DriverSubtype = 61 },   // YX3-PRO48-50V-4W-D4i                  
             new() { DriverType = 1, DriverSubtype = 62 },   // YX5-PRO90-50V-6W-D4i                                                   
             new() { DriverType = 1, DriverSubtype = 63 },   // YX-CITY60-10W-2CH-D4i
             new() { DriverType = 1, DriverSubtype = 65 },      // IOT3000PF1
        };
        /// <summary>
        /// 判断是否为低功耗产品
        /// </summary>
        /// <param name="ident"></param>
        /// <returns></returns>
        public static bool IsBLEProduct(ProductIdent ident)
        {
            // Throws NullReferenceException when ident is null, because the lambda reads ident's
            // members on the first element. Example: an ident with DriverType 1 and DriverSubtype
            // 37 gives true. DriverType 1 with DriverSubtype 16 gives false because 16 is not
            // listed. DriverType 2 with any subtype gives false.
            return list.Exists(x => x.DriverType == ident.DriverType && x.DriverSubtype == ident.DriverSubtype);
        }

        /// <summary>
        /// 判断是否为低功耗产品
        /// </summary>
        /// <param name="DriverType"></param>
        /// <param name="DriverSubtype"></param>
        /// <returns></returns>
        public static bool IsBLEProduct(int DriverType, int DriverSubtype)
        {
            // Same test as the ProductIdent overload but with no object to dereference; the scan
            // is linear and stops at the first matching entry.
            return list.Exists(x => x.DriverType == DriverType && x.DriverSubtype == DriverSubtype);
        }

        public static List<ProductIdent> GetBluetoothProducts()
        {
            // Returns the very List instance the two lookups read, not a copy, so adding, removing
            // or editing entries through it changes what IsBLEProduct answers from then on for the
            // whole process.
            return list;
        }
    }
}
