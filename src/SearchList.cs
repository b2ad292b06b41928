/*
 * Holds application-wide search and award detail data in static lists on SearchList. All of them
 * start empty and are shared by any code that references them. VariablesSearchList and
 * AwardsDetailSearchVariables are plain holders with public fields and no behaviour. Their entries
 * are added to and read from the static lists elsewhere.
 */
using System.Collections.Generic;

namespace ZalleDor
{
    public class SearchList
    {
        /// <summary>
        /// The lists are static, so an instance carries no data of its own.
        /// </summary>
        public SearchList()
        {
        }

        /// <summary>
        /// Each entry pairs a PrimaryKey with a QSORecord number. The initial capacity of zero lets
        /// the list grow as entries are added.
        /// </summary>
        public static List<VariablesSearchList> Searchlist = new List<VariablesSearchList>(0);

        /// <summary>
        /// Each category has its own list of Entity, Band and Worked entries. All of them start
        /// empty, and callers must add entries before reading them.
        /// </summary>
        public static List<AwardsDetailSearchVariables> DetailState = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailCounty = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailCountry = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailContinents = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailCQZones = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailOther1 = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailOther2 = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailOther3 = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailOther4 = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailOther5 = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailOther6 = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailOther7 = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailOther8 = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailARCI = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailFists = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailGrid = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailGrid6 = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailIARU = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailIOTA = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailITU = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailLightHouse = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailPFX = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailQthGrp = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailSatName = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailSec = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailSPCNum = new List<AwardsDetailSearchVariables>(0);
        public static List<AwardsDetailSearchVariables> DetailTenTen = new List<AwardsDetailSearchVariables>(0);
    }
    /// <summary>
    /// Both fields default to zero until they are assigned.
    /// </summary>
    public class VariablesSearchList
    {
        public int PrimaryKey;
        public int QSORecord;

        public VariablesSearchList()
        {
        }
    }

    /// <summary>
    /// All three fields are strings and stay null until they are set.
    /// </summary>
    public class AwardsDetailSearchVariables
    {
        public string Entity;
        public string Band;
        public string Worked;
    }


}
