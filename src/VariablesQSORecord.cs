/*
 * One logged contact: a field for each column of tblcontacts. The records live in
 * QSOList.QSOlist (the whole log) and QSOListTemp.QSOlistTemp (the rows shown in the main list).
 */
namespace ZalleDor
{
    /// <summary>
    /// Every field except the key and the points is a string that starts as null. Whatever fills a
    /// record decides which fields stay null, and the indexer returns a null field as it is.
    /// </summary>
    public class VariablesQSORecord
    {
        #region Fields
        public string fldAge;
        public string fldARCI;
        public string fldBand;
        public string fldCall;
        public string fldCategory;
        public string fldCheck;
        public string fldClass;
        public string fldComments;
        public string fldComputerName;
        public string fldContestID;
        public string fldContinent;
        public string fldCountryDXCC;
        public string fldCountryWorked;
        public string fldCountyR;
        public string fldCountyS;
        public string fldCQZone;
        // Date as "yyyy/MM/dd" and times as "HH:mm" text, the way they are stored.
        public string fldDateStr;
        public string fldFists;
        /// <summary>
        /// The frequency stays as the stored text; the indexer turns it into a number only for
        /// sorting.
        /// </summary>
        public string fldFrequency;
        public string fldFuture1;
        public string fldFuture2;
        public string fldGridR;
        public string fldGridS;
        public string fldIARUZone;
        public string fldInitials;
        public string fldIOTA;
        public string fldITUZone;
        public string fldLightHouse;
        public string fldMode;
        public string fldModeContest;
        public string fldNameR;
        public string fldNameS;
        public string fldOperator;
        public string fldOther1;
        public string fldOther2;
        public string fldOther3;
        public string fldOther4;
        public string fldOther5;
        public string fldOther6;
        public string fldOther7;
        public string fldOther8;
        /// <summary>
        /// The points are a double, so column 42 returns a boxed double and sorts by value.
        /// </summary>
        public double fldPoints;
        public string fldPower;
        public string fldPrecedence;
        public string fldPrefix;
        // The table's counter key; the list is kept in ascending key order.
        public int fldPrimaryKey;
        public string fldPropMode;
        public string fldQSLConfByR;
        public string fldQSLConfByS;
        public string fldQSLR;
        public string fldQSLS;
        public string fldQTHGroup;
        public string fldRstR;
        public string fldRstS;
        public string fldSatName;
        public string fldSection;
        public string fldSerialNoR;
        public string fldSerialNoS;
        public string fldSPC;
        public string fldSPCNum;
        public string fldState;
        public string fldStation;
        public string fldTenTen;
        /// <summary>
        /// Only the time on is joined to the date in column 17; the time off has its own column,
        /// 63, and sorts as text.
        /// </summary>
        public string fldTimeOffStr;
        public string fldTimeOnStr;
        public string fldTransmitterID;
        #endregion

        #region Column Value
        /// <summary>
        /// The value shown in the given column of the main list, for sorting on that column. The
        /// columns follow the order the main list is filled in. The key, points and frequency
        /// give numbers so that they sort by value; date and time sort as one text because the
        /// date is stored year first.
        /// </summary>
        public object this[int column]
        {
            // Each column number maps to one field, in alphabetical order of the field names. The
            // exceptions are the key at 0, column 17, which joins date and time on, and column 19,
            // which converts the frequency. fldDateStr and fldTimeOnStr have no column of their
            // own.
            get
            {
                switch (column)
                {
                    // The key is returned as a boxed int, so a comparer sees a number: key 9 sorts
                    // before key 10, whereas as text "10" would come first.
                    case 0: return fldPrimaryKey;
                    case 1: return fldAge;
                    case 2: return fldARCI;
                    case 3: return fldBand;
                    case 4: return fldCall;
                    case 5: return fldCategory;
                    case 6: return fldCheck;
                    case 7: return fldClass;
                    case 8: return fldComments;
                    case 9: return fldComputerName;
                    case 10: return fldContestID;
                    case 11: return fldContinent;
                    case 12: return fldCountryDXCC;
                    case 13: return fldCountryWorked;
                    case 14: return fldCountyR;
                    case 15: return fldCountyS;
                    case 16: return fldCQZone;
                    // Joining the date and the time on with a space gives text such as "yyyy/MM/dd
                    // HH:mm", whose fixed-width, largest-unit-first layout makes text order match
                    // time order. A null part is treated as empty by the concatenation, so a
                    // missing time still gives the date followed by a space.
                    case 17: return fldDateStr + " " + fldTimeOnStr;
                    case 18: return fldFists;
                    // A number is returned so that frequencies sort by value: 7.074 comes before
                    // 14.074, whereas as text "14.074" would sort first.
                    case 19: return FrequencyValue();
                    case 20: return fldFuture1;
                    case 21: return fldFuture2;
                    case 22: return fldGridR;
                    case 23: return fldGridS;
                    case 24: return fldIARUZone;
                    case 25: return fldInitials;
                    case 26: return fldIOTA;
                    case 27: return fldITUZone;
                    case 28: return fldLightHouse;
                    case 29: return fldMode;
                    case 30: return fldModeContest;
                    case 31: return fldNameR;
                    case 32: return fldNameS;
                    case 33: return fldOperator;
                    case 34: return fldOther1;
                    case 35: return fldOther2;
                    case 36: return fldOther3;
                    case 37: return fldOther4;
                    case 38: return fldOther5;
                    case 39: return fldOther6;
                    case 40: return fldOther7;
                    case 41: return fldOther8;
                    case 42: return fldPoints;
                    case 43: return fldPower;
                    case 44: return fldPrecedence;
                    case 45: return fldPrefix;
                    case 46: return fldPropMode;
                    case 47: return fldQSLConfByR;
                    case 48: return fldQSLConfByS;
                    case 49: return fldQSLR;
                    case 50: return fldQSLS;
                    case 51: return fldQTHGroup;
                    case 52: return fldRstR;
                    case 53: return fldRstS;
                    case 54: return fldSatName;
                    case 55: return fldSection;
                    case 56: return fldSerialNoR;
                    case 57: return fldSerialNoS;
                    case 58: return fldSPC;
                    case 59: return fldSPCNum;
                    case 60: return fldState;
                    case 61: return fldStation;
                    case 62: return fldTenTen;
                    case 63: return fldTimeOffStr;
                    case 64: return fldTransmitterID;
                    // Any other column number, including a negative one, returns null rather than
                    // throwing, so a caller sorting on an unknown column gets null values.
                    default: return null;
                }
            }
        }

        /// <summary>
        /// The stored text is parsed with the current culture's number format. Text that does not
        /// parse, including null or empty, gives 0 because TryParse sets the out value to 0 on
        /// failure, so such records sort before every positive frequency.
        /// </summary>
        private double FrequencyValue()
        {
            double frequency = 0;
            double.TryParse(fldFrequency, out frequency);
            return frequency;
        }
        #endregion
    }
}
