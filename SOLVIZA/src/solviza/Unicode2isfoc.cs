/*
 * Converts a Unicode string into a glyph string for a font. It first re-encodes the text as ISCII,
 * then splits each run of ISCII Devanagari codes into syllables and looks each one up in a
 * two-column table. The constructor loads that table from a file under the web application root,
 * so an instance can only be built while an ASP.NET request is active. A caller sets
 * UnicodeString, calls string2glyphs and reads IsfocString. string2glyphs calls UniCode2ISCII,
 * walks the result, and hands each run of codes 160–240 to iscii2font, which cuts the run into
 * clusters and maps each cluster through map_syllable; all other text is copied through unchanged.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;
using System.Web;

namespace solviza
{
    /// <summary>
    /// string2glyphs writes IsciiString and IsfocString on the instance itself, so two conversions
    /// running at the same time on one instance would overwrite each other's results.
    /// </summary>
    public class Unicode2Isfoc
    {
        /// <summary>
        /// These are the category codes returned by category(). The switches in iscii2font match on
        /// the literal values 0–6 and 999 rather than on these names, so changing a value here
        /// would make those switches disagree with category().
        /// </summary>
        private const int CHANDRA = 1;
        private const int VOWEL = 2;
        private const int CONS = 3;
        private const int MAWRA = 4;
        private const int HALAMWA = 5;
        private const int NUKWA = 6;
        private const int MY_NULL = 999;
        private const int DEFAULT = 0;
        private const int MAXSZ = 1000;
        private const int MAXBUFF = 40;

        /// <summary>
        /// After string2glyphs runs, this holds the ISCII form of UnicodeString with the '\0' end
        /// marker that string2glyphs appends to it.
        /// </summary>
        public string IsciiString;
        public string IsfocString;
        public string UnicodeString;
        /// <summary>
        /// Characters in this list are copied through unchanged between ISCII runs. The test calls
        /// Contains on a one-character string, so the separating spaces would also match, but
        /// spaces are already caught by the 0–32 branch before this test is reached.
        /// </summary>
        public string PunctuationMarks;

        #region Private Members
        /// <summary>
        /// Parallel lists: entry k of IsciiTable is a cluster key and entry k of IsfocTable is its
        /// glyph string. map_syllable depends on both lists being filled in the same order, one
        /// pair per file line.
        /// </summary>
        private ArrayList IsciiTable = new ArrayList();
        private ArrayList IsfocTable = new ArrayList();
        #endregion

        public Unicode2Isfoc()
        {
            //
            // Initialize glyph table
            //
            LoadGlyphTables();
            IsciiString = "";
            UnicodeString = "";
            IsfocString = "";
            PunctuationMarks = "! ' ` ( ) / : ; , .";
        }

        #region Public Methods

        /*============================ LoadGlyphTables ==========================*/
        /*
         * This function simply opens the glyph-table file and loads in the 
         * ISCII and ISF OCSLP glyph codes into ArrayLists.
         * 
         * These arrays associate the ISCII char codes to the new OCSLP glyphs.
         * 
         */    
        /*======================================================================*/
        public void LoadGlyphTables()
        {
            //
            // Read Glyph Table File
            //
            TextReader tr = new StreamReader(HttpContext.Current.Server.MapPath("~//include/glyphmap.i2f"), Encoding.Default);

            string sLine;
            char[] delim = { ' ' };
            // Each file line gives the key, then the glyph string, separated by a single space;
            // only the first two fields are stored. Calling this again appends the whole file a
            // second time, and because IndexOf returns the first match, the earlier entry wins for
            // any duplicate key.
            while ((sLine = tr.ReadLine()) != null)
            {
                string[] sLines = new string[2];
                sLines = sLine.Split(delim);
                IsciiTable.Add(sLines[0]);
                IsfocTable.Add(sLines[1]);
            }
            tr.Close();

        }


        /*============================== string2glyphs =========================*/
        /*
         * This function simply takes the Unicode string and creates an ISCII
         * string that is later used as to form the ISF OCSLP string.
         * 
         * UnicodeString     <-- the source string.
         * IsfocString       <-- the resultant string.
         * 
         */
        /*======================================================================*/
        public void string2glyphs()
        {
            // A null UnicodeString makes UniCode2ISCII return null, which becomes "". The loop
            // below then sees only the end marker, and IsfocString ends up empty.
            IsciiString = UniCode2ISCII() ?? "";
            /* Now that we have the IsciiString we need to convert it into an IsfocString */
            int sz = IsciiString.Length;

            char[] sbIscii = new char[sz];
            char[] sbIscii2 = new char[sz];
            char[] endchar = new char[1];
            //
            // Append end of string marker.
            //
            IsciiString += '\0';
            // The '\0' appended just above is the only thing that stops the scanning loops below,
            // so every read of sbIscii[i++] ends on it rather than running past the end of the
            // array.
            sbIscii = IsciiString.ToCharArray();
            sbIscii2 = IsciiString.ToCharArray();

            //
            // Create StringBuilders for result string.
            //
            StringBuilder sbIscii3 = new StringBuilder();
            StringBuilder sbIsfoc = new StringBuilder();

            //
            // Declare temporary variables.
            //
            string outp;
            int c;
            int i = 0;
            // d is the current character and c its numeric code. i always points one past d, so
            // every branch moves forward by reading sbIscii[i++] and refreshing c.
            char d = sbIscii[i++];
            c = d;

                while (d != '\0')
                {
                    sbIsfoc = new StringBuilder();
                    // A run of codes 160–240 is collected until a code outside that range or the
                    // end marker. For example, codes 179, 232, 179, 218 followed by a space become
                    // one call to iscii2font with four characters, and the space is handled on the
                    // next pass of the outer loop.
                    if (c >= 160 && c <= 240)
                    {
                        do
                        {
                            sbIsfoc.Append(d);
                            d = sbIscii[i++];
                            c = d;
                        } while ((c >= 160 && c <= 240) && (d != '\0'));
                        outp = iscii2font(sbIsfoc.ToString());
                        sbIscii3.Append(outp);
                        outp = "";
                    }
                    else
                    {
                        // Codes 0–32 are copied one at a time. The '\0' end marker never reaches
                        // this branch because the outer loop stops on it first.
                        if (c >= 00 && c <= 32)
                        {
                            sbIscii3.Append(d);
                            d = sbIscii[i++];
                            c = d;
                        }
                        else
                        {
                            if (PunctuationMarks.Contains(d.ToString()))
                            {
                                sbIscii3.Append(d);
                                d = sbIscii[i++];
                                c = d;
                            }
                            else
                            {
                                // Any other character starts a run that is copied verbatim up to
                                // the next space or the end. The loop tests only for space and
                                // '\0', so codes 160–240, punctuation, tabs or newlines inside
                                // that run are copied with it, unconverted.
                                do
                                {
                                    sbIsfoc.Append(d);
                                    d = sbIscii[i++];
                                    c = d;
                                } while ((c > 0 && d != '\0') && (d != ' '));
                                sbIscii3.Append(sbIsfoc.ToString());
                            }
                        }
                    }
                }
                // Any text that could not be matched appears here as "?", one per unmatched
                // cluster, as produced by map_syllable.
                this.IsfocString = sbIscii3.ToString();
        }

        #endregion

        #region Private Methods

        /******************************* category *******************************/
        /*
         * This function takes as input an Iscii char (corresponding to ISCII
         * code-page representation), and outputs the 'category' or type of the
         * char.
         * 
         * This function is used for determining the halant/nukta, vowels,
         * special fonts meant for ascendent/descendant cases.
         */
        /*************************************************************************/
        private int category(int c)
        {
            // Ranges: 161–163 CHANDRA, 164–178 VOWEL, 179–216 CONS, 218–231 MAWRA, 232 HALAMWA,
            // 233 NUKWA, 256 MY_NULL. Every other code, including 217, 234–240 and the '\0' end
            // marker, gets DEFAULT. The ranges do not overlap, so the order of the checks does not
            // change the result.
            if (c > 160 && c < 164) return CHANDRA;
            if (c > 163 && c < 179) return VOWEL;
            if (c > 178 && c < 217) return CONS;
            if (c > 217 && c < 232) return MAWRA;
            if (c == 232) return HALAMWA;
            if (c == 233) return NUKWA;
            if (c == 256) return MY_NULL;
            else
                return DEFAULT;
        }
        /*************************************************************************/

        /****************************** map_syllable *****************************/
        /*
         * This function is the most important function. It maps an ISCII
         * syllable to one or more ISF OCSLP glyphs.
         *
         * IsciiString	<--- Input Iscii string.
         */
        private String map_syllable(String msIsciiString)
        {
            /*
             * Basic idea is : Use the ISCII table to map an ISCII string to an
             * integer. By using this integer as an index to the Isfoc array we can
             * get the Isfoc glyph corresponding to the Iscii string index.
             */
            int j;			// A variable to store ISCII char code.

            Object myObj = (Object)msIsciiString;

            // This is an exact whole-string match against the keys from the glyph file, so a
            // cluster that is not listed there gives -1.
            j = this.IsciiTable.IndexOf(msIsciiString);

            // Only indexes 1 to 12472 produce a glyph. A miss (-1), the first table entry (index
            // 0) and any index of 12473 or more all yield "?", so the first line of the glyph file
            // never produces output.
            if (j > 0 && j < 12473)
            {
                return (String)this.IsfocTable[j].ToString();
            }
            else
            {
                return "?";
            }
            }
        /*************************************************************************/

        /****************************** iscii2font *******************************/
        private string iscii2font(String IsciiString)
        {
            /*
             * Here is how the logic works :
             * 
             * Find out whether there are any nuktas-halants-vowels or some combination.
             * Take sub-strings from the given Isciiclusters, and map the sub-
             * strings using map_syllable().
             * Then it returns the Isfoc character for the Iscii sub-string.
             */
            //
            // --- Declarations ---
            //
            int j;			        // Temp variables.
            String stemp;
            bool lab_cons = false;	// The result of Labeling all constants.
            bool halamwa = false ; 	// Halamwa string.
            StringBuilder SBIsfocString = new StringBuilder();

             // Sz 
             int sz = IsciiString.Length;

            // Iscii characters
            char[] IsciiString1 = new char[sz + 1];   // Iscii chars.
            char[] carr1 = new char[1];               // Temp variable.
            char[] carr = new char[1];                // Temp variable.

            // Append end string marker.
            IsciiString += '\0';
            // The working array always ends with '\0'. Each step cuts a prefix of j characters,
            // maps it, and replaces the array with the remaining characters, so the marker stays
            // last and the outer loop ends once it becomes the first element. Looking ahead at [1]
            // or [j] stays in bounds because the marker stops the scan before those indexes pass
            // the end.
            IsciiString1 = IsciiString.ToCharArray();

            /* Loop thru the string Iscii string. */
            do
            {

                // j is the length of the prefix about to be cut off; it starts at 1 on every pass,
                // so a lone character is the default cluster.
                j = 1;
                /*
                 * This check is for medial forms a,ra/i,ra/aa,ra/ii,ra/ad/jn,va/ad/mt,
                 * ra/au,ra/ud/rh/ud/ah/fi,n1/fi,ga/au,ra/au,ra/a0,ra/pi,ya/ei,ja/a0,va/
                 */
                if (exceptional(IsciiString1[0]))
                {
                    // A character accepted by exceptional forms its own cluster, plus one directly
                    // following nukta or chandra. For example, 166 followed by 233 is cut as a
                    // two-character cluster, while 166 followed by 179 is cut as one character.
                    if (category(IsciiString1[j]) == NUKWA)
                        ++j;
                    else
                        if (category(IsciiString1[1]) == CHANDRA)
                            ++j;

                    carr = new char[j];
                    Array.Copy(IsciiString1, carr, j);
                    carr1 = new char[IsciiString1.Length - j];
                    Array.Copy(IsciiString1, j, carr1, 0, IsciiString1.Length - j);
                    stemp = new String(carr);
                    SBIsfocString.Append(map_syllable(stemp));
                    IsciiString1 = new char[carr1.Length];
                    IsciiString1 = carr1;
                }
                else
                {
                    switch (category(IsciiString1[0]))
                    {
                        // A leading matra (here) or a leading vowel (case 2 below) is cut alone,
                        // or together with a following chandra as a two-character cluster. A
                        // leading chandra (case 1) and the codes in cases 0, 5 and 6 are always
                        // cut as one character.
                        case 4:
                            if (category(IsciiString1[1]) == 1)
                                j = 2;
                            carr = new char[j];
                            Array.Copy(IsciiString1, carr, j);
                            carr1 = new char[IsciiString1.Length - j];
                            Array.Copy(IsciiString1, j, carr1, 0, IsciiString1.Length - j);
                            stemp = new String(carr);
                            SBIsfocString.Append(map_syllable(stemp));
                            IsciiString1 = new char[carr1.Length];
                            IsciiString1 = carr1;
                            break;
                        case 1:
                            carr = new char[j];
                            Array.Copy(IsciiString1, carr, j);
                            carr1 = new char[IsciiString1.Length - j];
                            Array.Copy(IsciiString1, j, carr1, 0, IsciiString1.Length - j);
                            stemp = new String(carr);
                            SBIsfocString.Append(map_syllable(stemp));
                            IsciiString1 = new char[carr1.Length];
                            IsciiString1 = carr1;
                            break;
                        case 2:
                            if (category(IsciiString1[1]) == 1)
                                j = 2;
                            carr = new char[j];
                            Array.Copy(IsciiString1, carr, j);
                            carr1 = new char[IsciiString1.Length - j];
                            Array.Copy(IsciiString1, j, carr1, 0, IsciiString1.Length - j);
                            stemp = new String(carr);
                            SBIsfocString.Append(map_syllable(stemp));
                            IsciiString1 = new char[carr1.Length];
                            IsciiString1 = carr1;
                            break;
                        case 3:
                            //
                            // Label constants.
                            //
                            lab_cons = true;
                            // The consonant cluster grows by extending j one character at a time
                            // until a character ends it. Trace for 179, 232, 179, 218, '\0': the
                            // halant makes j 2 and sets halamwa; the next consonant is joined
                            // because halamwa is set, making j 3 and clearing it; the matra makes
                            // j 4; then the end marker is neither chandra nor nukta, so all four
                            // characters are mapped as one syllable.
                            do
                            {

                                switch (category(IsciiString1[j]))
                                {
                                    case 1:
                                        j += 1;
                                        carr = new char[j];
                                        Array.Copy(IsciiString1, carr, j);
                                        carr1 = new char[IsciiString1.Length - j];
                                        Array.Copy(IsciiString1, j, carr1, 0, IsciiString1.Length - j);
                                        stemp = new String(carr);
                                        SBIsfocString.Append(map_syllable(stemp));
                                        IsciiString1 = new char[carr1.Length];
                                        IsciiString1 = carr1;
                                        lab_cons = false;
                                        break;
                                    // A matra closes the cluster. It also takes a following
                                    // chandra, and takes a following nukta only when the cluster's
                                    // first character is 219, 220 or 239.
                                    case 4:
                                        j += 1;
                                        if (category(IsciiString1[j]) == 1)
                                            j += 1;
                                        else
                                            if (category(IsciiString1[j]) == 6)
                                            if (exceptional_mAwrA(IsciiString1[0]))
                                                j += 1;
                                        carr = new char[j];
                                        Array.Copy(IsciiString1, carr, j);
                                        carr1 = new char[IsciiString1.Length - j];
                                        Array.Copy(IsciiString1, j, carr1, 0, IsciiString1.Length - j);
                                        stemp = new String(carr);
                                        SBIsfocString.Append(map_syllable(stemp));
                                        IsciiString1 = new char[carr1.Length];
                                        IsciiString1 = carr1;
                                        lab_cons = false;
                                        break;
                                    // A nukta only lengthens the cluster, and the loop then looks
                                    // at the next character.
                                    case 6:
                                        j += 1;
                                        break;
                                    // A vowel after a consonant is not part of the cluster: the
                                    // prefix is cut before it, and the vowel starts the next pass
                                    // of the outer loop.
                                    case 2:
                                        carr = new char[j];
                                        Array.Copy(IsciiString1, carr, j);
                                        carr1 = new char[IsciiString1.Length - j];
                                        Array.Copy(IsciiString1, j, carr1, 0, IsciiString1.Length - j);
                                        stemp = new String(carr);
                                        SBIsfocString.Append(map_syllable(stemp));
                                        IsciiString1 = new char[carr1.Length];
                                        IsciiString1 = carr1;
                                        lab_cons = false;
                                        break;
                                    // A consonant joins the cluster only right after a halant.
                                    // Otherwise the cluster is cut before it, and the consonant
                                    // begins a new cluster on the next outer pass.
                                    case 3:
                                        if (halamwa)
                                        {
                                            halamwa = false;
                                            j += 1;
                                        }
                                        else
                                        {
                                            carr = new char[j];
                                            Array.Copy(IsciiString1, carr, j);
                                            carr1 = new char[IsciiString1.Length - j];
                                            Array.Copy(IsciiString1, j, carr1, 0, IsciiString1.Length - j);
                                            stemp = new String(carr);
                                            SBIsfocString.Append(map_syllable(stemp));
                                            IsciiString1 = new char[carr1.Length];
                                            IsciiString1 = carr1;
                                            lab_cons = false;
                                        }
                                        break;
                                    // A halant is kept in the cluster, and halamwa marks that a
                                    // following consonant belongs to the same syllable.
                                    case 5:
                                        j += 1;
                                        halamwa = true;
                                        break;
                                    // DEFAULT codes, including the end marker, close the cluster
                                    // before them, and halamwa is cleared so the next cluster
                                    // starts fresh.
                                    case 0:
                                    case 999:
                                        carr = new char[j];
                                        Array.Copy(IsciiString1, carr, j);
                                        carr1 = new char[IsciiString1.Length - j];
                                        Array.Copy(IsciiString1, j, carr1, 0, IsciiString1.Length - j);
                                        stemp = new String(carr);
                                        SBIsfocString.Append(map_syllable(stemp));
                                        IsciiString1 = new char[carr1.Length];
                                        IsciiString1 = carr1;
                                        lab_cons = false;
                                        halamwa = false;
                                        break;
                                }
                            } while (lab_cons);
                            break;
                        case 0:
                        case 5:
                        case 6:
                            carr = new char[j];
                            Array.Copy(IsciiString1, carr, j);
                            carr1 = new char[IsciiString1.Length - j];
                            Array.Copy(IsciiString1, j, carr1, 0, IsciiString1.Length - j);
                            stemp = new String(carr);
                            SBIsfocString.Append(map_syllable(stemp));
                            IsciiString1 = new char[carr1.Length];
                            IsciiString1 = carr1;
                            break;
                    }//end switch
                }//end if-else
            } while (IsciiString1[0] != '\0');
            // The result is the glyph strings for all clusters joined in input order, with "?" for
            // each cluster that is not in the table.
            return (SBIsfocString.ToString());
        }
        /*************************************************************************/

        /************************** Check for exceptional clusters ***************/
        private bool exceptional(int c)
        {
            // Returns true only for codes 161, 166, 167, 170 and 234. Code 161 also falls in the
            // CHANDRA range, but this check runs first in iscii2font.
            switch (c)
            {
                case 166:
                case 167:
                case 170:
                case 161:
                case 234:
                    return true;
            }
            return false;
        }
        /*************************************************************************/

        /********************** Error out for exceptional _mAwrA *****************/
        private bool exceptional_mAwrA(int c)
        {
            // Consulted only from the matra case of the consonant loop, and only with the
            // cluster's first character, to decide whether a nukta after the matra is joined to
            // the cluster.
            switch (c)
            {
                case 219:
                case 220:
                case 239:
                    return true;
            }
            return false;
        }
        /*************************************************************************/

        /***************** Unicode to ISCII internal conversion ******************/
        private string UniCode2ISCII()
        {
            // A null input returns null rather than throwing; string2glyphs turns that null into
            // an empty result.
            if (UnicodeString == null)
                return null;
            try
            {
                // Code page 57002 is ISCII Devanagari and 1252 is Windows Latin-1, despite the
                // variable names. The text is encoded to ISCII bytes and then decoded with 1252,
                // so each byte becomes one character; bytes 160–255 become characters with the
                // same numeric value, and those are what the 160–240 tests in string2glyphs and
                // category compare against. If GetEncoding cannot supply either code page, it
                // throws, and the exception propagates out of string2glyphs.
                Encoding unicodeEncoding = System.Text.Encoding.GetEncoding(57002);
                Encoding isciiEncoding = System.Text.Encoding.GetEncoding(1252);
                string u = this.UnicodeString;
                /* Encode Unicode to Byte array */
                byte[] unicodeBytes = unicodeEncoding.GetBytes(this.UnicodeString);
                /* Decode Byte array to ISCII */
                return isciiEncoding.GetString(unicodeBytes);
            }
            catch
            {
                throw;
            }
        }
        /*************************************************************************/

        #endregion
    }
}
