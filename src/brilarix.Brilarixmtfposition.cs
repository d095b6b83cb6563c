/*
 * Runs a large Oracle query built from text fragments and caller values, writes the resulting rows
 * into two text files, and returns the file paths and the rows in a DataSet. The method first
 * checks the connection and the process bitness. It then picks an output folder, loads a parameter
 * table and builds branch filter fragments from state held on loLdcommon. Next it loads setup
 * parameters, assembles and runs the main query, and splits each returned row into the
 * loLogPurchase file or the loLogSales file. Finally it records statistics for both files. On
 * failure it returns null and leaves the reason in loLdcommon.gcErrormessage; once inside the try
 * block, the finally block always disposes the shared adapter and connection.
 */
using System;
using System.Data;
using System.Data.OleDb ;
using System.Data.SqlClient ;
using System.Diagnostics;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions ;
using System.IO ;

namespace brilarix
{
 public partial class brilarix : BLL.BllDisposable
 {
  /// <summary>
  /// Returns a DataSet whose first table is the parameter table with two file paths appended and
  /// whose second table holds the query rows, or null on any failure. Callers read the reason for a
  /// null result, or the row count on success, from loLdcommon.gcErrormessage. On every path that
  /// enters the try block, loLdcommon.gcConn is set to null by the end, so a caller must assign a
  /// fresh open connection before the next call, because the opening check reads gcConn.State.
  /// </summary>
  public DataSet Brilarixmtfposition(Int32 tnOptionselected, string tcFilepath, string tcFilename, Ldcommon.ldclasslibrary loLdcommon, Int32 tnProductcode, DateTime tdTransactiondate, string tcVersioncontrol, string tcBackend, LdAddon.ldclasslibrary loLdAddon, Int32 tnIgnoreprovider, DateTime tdMarketdate, Int32 tnIpaddress, Int32 tnVarmargin, Int32 tnHasindicator, string tcExchangecode, string tcBooktypecode, string tcExchangeoperation, Int32 tnDealermaster, Int32 tnDealerfrontcode, Int32 tnLowestdealer, Int32 tnUsecommonscripmaster)
  {
   // These early returns sit before the try block, so the finally block that disposes the adapter
   // and connection does not run for them. A closed connection is left as it is, and only the
   // error text is set.
   if (loLdcommon.gcConn.State != ConnectionState.Open)
   {
    loLdcommon.gcErrormessage = Language.fetchErrDescp(1);
    return null;
   }
   else
   {
    // A 64-bit operating system running this as a 32-bit process is rejected with message 205, and
    // the open connection is closed before returning null.
    if ((Environment.Is64BitOperatingSystem == true) && (Environment.Is64BitProcess == false))
    {
     loLdcommon.gcErrormessage = Language.fetchErrDescp(205);
     if (loLdcommon.gcConn.State == ConnectionState.Open)
     {
      loLdcommon.gcConn.Close();
     }
     return null;
    }
   }
   // The writers are declared outside the try block so the catch block can close and dispose
   // whichever of them were already opened.
   StreamWriter loLogPurchase = null;
   StreamWriter loLogSales = null;
   string lcQuery = string.Empty;
   string lcFilepath,lcFilepathpurchase,lcFilepathsales,lcStatus, gcSubbranchcodestr, gcSubbranchhostr;
   DataSet loDataSet_MtfRecord ;
   DataRow loDatarow;
   Int32 lnCount1,lnTotalRows;
   // lnTotalwithsign counts lines written to the loLogPurchase file and lnTotalwithoutsign counts
   // lines written to the loLogSales file. Every row goes to exactly one of them, so their sum
   // equals the number of rows returned by the main query.
   long lnTotalwithsign = 0 , lnTotalwithoutsign = 0;
   string lnstamp="",lcExchangecode="";
   try
   {
    // An empty or whitespace path falls back to the user's temp folder; otherwise the trimmed path
    // is used. A null tcFilepath throws here, inside the try block, and is reported through the
    // catch block.
    if (tcFilepath.Trim () == "")
    {
     lcFilepath = Path.GetTempPath ();
    }
    else
    {
     lcFilepath = tcFilepath.Trim ();
    }
    // A missing folder is created. If creation fails, the error text wraps the folder path between
    // two fetched messages, the failure is logged with the current query text, and null is
    // returned. The finally block still disposes the connection.
    if (Directory.Exists(lcFilepath)==false )
    {
     try
     {
      Directory.CreateDirectory(lcFilepath);
     }
     catch (Exception ex)
     {
      loLdcommon.gcErrormessage = Language.fetchErrDescp(350) + lcFilepath + Language.fetchErrDescp(377);
      loLdcommon.WriteToErrorLog(Language.fetchErrDescp(438939), ex.StackTrace, loLdcommon.gcErrormessage, "", Language.fetchErrDescp(483), lcQuery);
      if (loLdcommon.gcConn.State == ConnectionState.Open)
      {
       loLdcommon.gcConn.Close();
      }
      return null;
     }
    }
    // The first query fills loDataTable_Parameter through the adapter stored on loLdcommon. This
    // table later receives the two output file paths, so its result must include the column named
    // by fetched text 130705, or the row assignments further down throw.
    lcQuery = "";
    lcQuery = Language.fetchErrDescp(439020);
    loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
    DataTable loDataTable_Parameter = new DataTable();
    loLdcommon.moDataadapter.Fill(loDataTable_Parameter);
    gcSubbranchcodestr = "";
    gcSubbranchhostr = "";
    // Branch filter fragments are built only when the first character of gcBranchid matches
    // fetched text 616 and the whole id differs from fetched text 619. Otherwise both filter
    // strings stay empty and add nothing to the query.
    if (loLdcommon.gcBranchid.Substring(0, 1) == Language.fetchErrDescp(616))
    {
     if (loLdcommon.gcBranchid != Language.fetchErrDescp(619))
     {
      // With gnSubho equal to 1, gcSubbranchhostr lists every entry of gaSubbranchho; with any
      // other value, the else branch below uses the single gcBranchcode instead.
      if (loLdcommon.gnSubho == 1)
      {
       int lnCount;
       gcSubbranchhostr = Language.fetchErrDescp(630);
       // Each entry is wrapped as fragment 643, then the entry, then fragment 674. Fragment 897
       // joins it to the next entry when that entry is non-blank. A blank next entry appends
       // closing fragment 906 and stops the loop. Example: for {"A","B",""}, the result is 630, A
       // wrapped, 897, B wrapped, 906. For {"A","B"}, no blank follows B, so 906 is never appended
       // and the string ends after B wrapped.
       for (lnCount = 0; lnCount <= loLdcommon.gaSubbranchho.Length - 1; lnCount++)
       {
        gcSubbranchhostr = gcSubbranchhostr + Language.fetchErrDescp(643) + loLdcommon.gaSubbranchho[lnCount] + Language.fetchErrDescp(674);
        if ((lnCount + 1) <= (loLdcommon.gaSubbranchho.Length - 1))
        {
         if (loLdcommon.gaSubbranchho[lnCount + 1].Trim () != string.Empty)
         {
          gcSubbranchhostr = gcSubbranchhostr + Language.fetchErrDescp(897);
         }
         else
         {
          gcSubbranchhostr = gcSubbranchhostr + Language.fetchErrDescp(906);
          break;
         }
        }
       }
       // The code filter string is built only when at least one of the seven filter flags equals
       // 1. It starts with the same opening fragment 630 as the branch string.
       if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
       {
        gcSubbranchcodestr = gcSubbranchcodestr + Language.fetchErrDescp(630);
        // Each gaSubbranchcode entry uses exactly one prefix, chosen by the first flag set in this
        // order: family, subfamily, dealer, current dealer, team leader, introducer. The final
        // else covers the case where only the relationship flag is set. Joining and stopping on a
        // blank entry work as in the loop above.
        for (lnCount = 0; lnCount <= loLdcommon.gaSubbranchcode.Length - 1; lnCount++)
        {
         if (loLdcommon.gnFamilyfilter == 1)
         {
          gcSubbranchcodestr = gcSubbranchcodestr + Language.fetchErrDescp(909) + loLdcommon.gaSubbranchcode[lnCount] + Language.fetchErrDescp(674);
         }
         else if (loLdcommon.gnSubFamilyfilter == 1)
         {
          gcSubbranchcodestr = gcSubbranchcodestr + Language.fetchErrDescp(942) + loLdcommon.gaSubbranchcode[lnCount] + Language.fetchErrDescp(674);
         }
         else if (loLdcommon.gnDealerfilter == 1)
         {
          gcSubbranchcodestr = gcSubbranchcodestr + Language.fetchErrDescp(981) + loLdcommon.gaSubbranchcode[lnCount] + Language.fetchErrDescp(674);
         }
         else if (loLdcommon.gnCurDealerfilter == 1)
         {
          gcSubbranchcodestr = gcSubbranchcodestr + Language.fetchErrDescp(355047) + loLdcommon.gaSubbranchcode[lnCount] + Language.fetchErrDescp(674);
         }
         else if (loLdcommon.gnTeamleaderfilter == 1)
         {
          gcSubbranchcodestr = gcSubbranchcodestr + Language.fetchErrDescp(1071) + loLdcommon.gaSubbranchcode[lnCount] + Language.fetchErrDescp(674);
         }
         else if (loLdcommon.gnIntroducerfilter == 1)
         {
          gcSubbranchcodestr = gcSubbranchcodestr + Language.fetchErrDescp(1114) + loLdcommon.gaSubbranchcode[lnCount] + Language.fetchErrDescp(674);
         }
         else
         {
          gcSubbranchcodestr = gcSubbranchcodestr + Language.fetchErrDescp(1165) + loLdcommon.gaSubbranchcode[lnCount] + Language.fetchErrDescp(674);
         }
         if ((lnCount + 1) <= (loLdcommon.gaSubbranchcode.Length - 1))
         {
          if (loLdcommon.gaSubbranchcode[lnCount + 1].Trim() != string.Empty)
          {
           gcSubbranchcodestr = gcSubbranchcodestr + Language.fetchErrDescp(897);
          }
          else
          {
           gcSubbranchcodestr = gcSubbranchcodestr + Language.fetchErrDescp(906);
           break;
          }
         }
        }
       }
      }
      else
      {
       // With gnSubho not equal to 1, the branch string holds only gcBranchcode between fragments
       // 1220 and 674, and gcSubbranchcodestr stays empty.
       gcSubbranchhostr = gcSubbranchhostr + Language.fetchErrDescp(1220) + loLdcommon.gcBranchcode + Language.fetchErrDescp(674);
      }

     }
    }




    // getsetupparameters reports its outcome through gcErrormessage. The first two characters of
    // that message are compared with fetched text 1525, and any other prefix is treated as
    // failure: the connection is closed, the three tables are disposed and null is returned.
    DataTable loDataTable_Setup = loLdcommon.getsetupparameters(1, 5);
    DataTable loDataTable_Scripwise = new DataTable ();
    if (loLdcommon.gcErrormessage.Substring(0, 2) != Language.fetchErrDescp(1525))
    {
     if (loLdcommon.gcConn.State == ConnectionState.Open)
     {
      loLdcommon.gcConn.Close();
     }
     if (loDataTable_Parameter != null)
     {
      loDataTable_Parameter.Dispose();
      loDataTable_Parameter = null;
     }
     if (loDataTable_Setup != null)
     {
      loDataTable_Setup.Dispose();
      loDataTable_Setup = null;
     }
     if (loDataTable_Scripwise != null)
     {
      loDataTable_Scripwise.Dispose();
      loDataTable_Scripwise = null;
     }
     lcQuery = null;
     return null;
    }
    // The setup table must have at least one row, since row 0 is read directly. When its column
    // 1530 equals fetched text 1555, lcIgnoreScripwise is true and four query fragments further
    // down are left out.
    Boolean lcIgnoreScripwise = Convert.ToString(loDataTable_Setup.Rows[0][Language.fetchErrDescp(1530)]) == Language.fetchErrDescp(1555);
    // Each apostrophe in the exchange code is doubled before the code is placed between literal
    // fragments. For example, A'B becomes A''B. A null code becomes an empty string.
    string lcExchangecodeliteral = (tcExchangecode ?? string.Empty).Replace("'", "''");

    // The main query is concatenated fragment by fragment in a fixed order. Caller values are
    // spliced in only between fixed fragment pairs, so moving, removing or duplicating a line
    // changes the text sent to Oracle.
    lcQuery = "";
    lcQuery += Language.fetchErrDescp(355096);
    lcQuery += Language.fetchErrDescp(439135);
    lcQuery += Language.fetchErrDescp(355252);
    lcQuery += Language.fetchErrDescp(355335);
    lcQuery += Language.fetchErrDescp(65884);
    lcQuery += Language.fetchErrDescp(355418);
    lcQuery += Language.fetchErrDescp(355519);
    lcQuery += Language.fetchErrDescp(20992);
    lcQuery += Language.fetchErrDescp(355630);
    lcQuery += Language.fetchErrDescp(355751);
    lcQuery += Language.fetchErrDescp(65884);
    lcQuery += Language.fetchErrDescp(355418);
    lcQuery += Language.fetchErrDescp(175756);
    lcQuery += Language.fetchErrDescp(20992);
    lcQuery += Language.fetchErrDescp(355836);
    lcQuery += Language.fetchErrDescp(355927);
    lcQuery += Language.fetchErrDescp(356000);
    lcQuery += Language.fetchErrDescp(356053);
    lcQuery += Language.fetchErrDescp(356162);
    lcQuery += Language.fetchErrDescp(164665);
    lcQuery += Language.fetchErrDescp(356251);
    lcQuery += Language.fetchErrDescp(356350);
    lcQuery += Language.fetchErrDescp(356690);
    lcQuery += Language.fetchErrDescp(16750);
    lcQuery += Language.fetchErrDescp(356735);
    lcQuery += Language.fetchErrDescp(356844);
    lcQuery += Language.fetchErrDescp(356945);
    lcQuery += Language.fetchErrDescp(357046);
    lcQuery += Language.fetchErrDescp(357165);
    // The firm number is inserted as text between fragments 357508 and 674; the same closing
    // fragment 674 follows every firm number and exchange code literal in this query.
    lcQuery += Language.fetchErrDescp(357508) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(357575);
    // The product code goes in as its plain integer text, followed by fragment 483. The same
    // pattern repeats further down for the product code and for tnLowestdealer.
    lcQuery += Language.fetchErrDescp(439218) + tnProductcode.ToString() + Language.fetchErrDescp(483);
    lcQuery += Language.fetchErrDescp(357759);
    // Fragment 138537 is added only when tnIgnoreprovider is 0; any other value leaves it out.
    if((tnIgnoreprovider==0))
    {
       lcQuery += Language.fetchErrDescp(138537);
    }
    lcQuery += Language.fetchErrDescp(357937);
    lcQuery += Language.fetchErrDescp(155846);
    lcQuery += Language.fetchErrDescp(358004);
    lcQuery += Language.fetchErrDescp(358073);
    // The branch and code filter strings built earlier are appended here unchanged, so when the
    // branch rules did not apply, nothing is added at this point.
    lcQuery += Language.fetchErrDescp(358142) + gcSubbranchhostr;
    lcQuery += gcSubbranchcodestr;
    // Dates are formatted with the format string from fetched text 1892 and closed with fragment
    // 1913. The same format is used for the market date and for the error text when no rows are
    // returned.
    lcQuery += Language.fetchErrDescp(358211) + tdTransactiondate.ToString(Language.fetchErrDescp(1892)) + Language.fetchErrDescp(1913);
    lcQuery += Language.fetchErrDescp(358292);
    lcQuery += Language.fetchErrDescp(358333);
    lcQuery += Language.fetchErrDescp(305419);
    lcQuery += Language.fetchErrDescp(305549);
    lcQuery += Language.fetchErrDescp(358398);
    lcQuery += Language.fetchErrDescp(358469);
    lcQuery += Language.fetchErrDescp(358540);
    lcQuery += Language.fetchErrDescp(297008);
    lcQuery += Language.fetchErrDescp(358609);
    lcQuery += Language.fetchErrDescp(358648);
    lcQuery += Language.fetchErrDescp(358679);
    lcQuery += Language.fetchErrDescp(359131);
    lcQuery += Language.fetchErrDescp(359218);
    lcQuery += Language.fetchErrDescp(359291);
    lcQuery += Language.fetchErrDescp(359366);
    lcQuery += Language.fetchErrDescp(359429);
    lcQuery += Language.fetchErrDescp(359520);
    lcQuery += Language.fetchErrDescp(359597);
    lcQuery += Language.fetchErrDescp(359680);
    lcQuery += Language.fetchErrDescp(359765);
    lcQuery += Language.fetchErrDescp(359846);
    lcQuery += Language.fetchErrDescp(359931);
    lcQuery += Language.fetchErrDescp(360046);
    lcQuery += Language.fetchErrDescp(360113);
    lcQuery += Language.fetchErrDescp(360196);
    lcQuery += Language.fetchErrDescp(104229);
    lcQuery += Language.fetchErrDescp(360046);
    lcQuery += Language.fetchErrDescp(360265);
    lcQuery += Language.fetchErrDescp(360346);
    lcQuery += Language.fetchErrDescp(360421);
    lcQuery += Language.fetchErrDescp(360472);
    lcQuery += Language.fetchErrDescp(360507);
    lcQuery += Language.fetchErrDescp(360602);
    lcQuery += Language.fetchErrDescp(360697);
    lcQuery += Language.fetchErrDescp(360780);
    lcQuery += Language.fetchErrDescp(361018);
    lcQuery += Language.fetchErrDescp(361127);
    lcQuery += Language.fetchErrDescp(361261);
    lcQuery += Language.fetchErrDescp(439287);
    lcQuery += Language.fetchErrDescp(439376);
    lcQuery += Language.fetchErrDescp(439506);
    lcQuery += Language.fetchErrDescp(439633);
    lcQuery += Language.fetchErrDescp(439714);
    lcQuery += Language.fetchErrDescp(439852);
    lcQuery += Language.fetchErrDescp(24848);
    lcQuery += Language.fetchErrDescp(439923);
    lcQuery += Language.fetchErrDescp(440000);
    lcQuery += Language.fetchErrDescp(440077);
    lcQuery += Language.fetchErrDescp(440150);
    lcQuery += Language.fetchErrDescp(440185);
    lcQuery += Language.fetchErrDescp(440208);
    lcQuery += Language.fetchErrDescp(440648);
    lcQuery += Language.fetchErrDescp(440709);
    lcQuery += Language.fetchErrDescp(440774);
    lcQuery += Language.fetchErrDescp(440986);
    lcQuery += Language.fetchErrDescp(363177);
    lcQuery += Language.fetchErrDescp(333422);
    lcQuery += Language.fetchErrDescp(363210);
    lcQuery += Language.fetchErrDescp(363293);
    lcQuery += Language.fetchErrDescp(363368);
    lcQuery += Language.fetchErrDescp(363437);
    lcQuery += Language.fetchErrDescp(363522);
    lcQuery += Language.fetchErrDescp(104229);
    lcQuery += Language.fetchErrDescp(363619);
    lcQuery += Language.fetchErrDescp(363686);
    lcQuery += Language.fetchErrDescp(363763);
    lcQuery += Language.fetchErrDescp(363832);
    lcQuery += Language.fetchErrDescp(363915);
    lcQuery += Language.fetchErrDescp(363998);
    lcQuery += Language.fetchErrDescp(364039);
    lcQuery += Language.fetchErrDescp(139122);
    lcQuery += Language.fetchErrDescp(140297);
    lcQuery += Language.fetchErrDescp(364076);
    lcQuery += Language.fetchErrDescp(364167);
    lcQuery += Language.fetchErrDescp(364284);
    lcQuery += Language.fetchErrDescp(364401);
    lcQuery += Language.fetchErrDescp(364514);
    lcQuery += Language.fetchErrDescp(364565) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(22232);
    lcQuery += Language.fetchErrDescp(364638);
    // tnUsecommonscripmaster selects one of two fragment sets. Only the non-zero set also
    // restricts by tdMarketdate. Both sets begin with fragment 364703 and contain the firm number.
    if (tnUsecommonscripmaster == 0)
    {
     lcQuery += Language.fetchErrDescp(364703);
     lcQuery += Language.fetchErrDescp(364744);
     lcQuery += Language.fetchErrDescp(364837);
     lcQuery += Language.fetchErrDescp(364934);
     lcQuery += Language.fetchErrDescp(365027);
     lcQuery += Language.fetchErrDescp(365118);
     lcQuery += Language.fetchErrDescp(365185) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
     lcQuery += Language.fetchErrDescp(365266);
     lcQuery += Language.fetchErrDescp(365393);
     lcQuery += Language.fetchErrDescp(365436);
     lcQuery += Language.fetchErrDescp(365511);
     lcQuery += Language.fetchErrDescp(365554);
    }
    else
    {
     lcQuery += Language.fetchErrDescp(364703);
     lcQuery += Language.fetchErrDescp(365633);
     lcQuery += Language.fetchErrDescp(365716);
     lcQuery += Language.fetchErrDescp(365837);
     lcQuery += Language.fetchErrDescp(365954);
     lcQuery += Language.fetchErrDescp(366069);
     lcQuery += Language.fetchErrDescp(366180);
     lcQuery += Language.fetchErrDescp(366247);
     lcQuery += Language.fetchErrDescp(366383);
     lcQuery += Language.fetchErrDescp(366510) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
     lcQuery += Language.fetchErrDescp(366615) + tdMarketdate.ToString(Language.fetchErrDescp(1892)) + Language.fetchErrDescp(1913);
     lcQuery += Language.fetchErrDescp(365393);
     lcQuery += Language.fetchErrDescp(366747);
     lcQuery += Language.fetchErrDescp(365511);
     lcQuery += Language.fetchErrDescp(205476);
    }
    lcQuery += Language.fetchErrDescp(25197);
    lcQuery += Language.fetchErrDescp(25226);
    lcQuery += Language.fetchErrDescp(25235);
    lcQuery += Language.fetchErrDescp(25327);
    lcQuery += Language.fetchErrDescp(25418);
    lcQuery += Language.fetchErrDescp(25725);
    lcQuery += Language.fetchErrDescp(25794);
    lcQuery += Language.fetchErrDescp(25968);
    lcQuery += Language.fetchErrDescp(26106);
    lcQuery += Language.fetchErrDescp(26153);
    lcQuery += Language.fetchErrDescp(26309);
    lcQuery += Language.fetchErrDescp(26370);
    lcQuery += Language.fetchErrDescp(26423);
    lcQuery += Language.fetchErrDescp(26484);
    lcQuery += Language.fetchErrDescp(26577);
    lcQuery += Language.fetchErrDescp(26642);
    lcQuery += Language.fetchErrDescp(26689);
    lcQuery += Language.fetchErrDescp(26883);
    lcQuery += Language.fetchErrDescp(26966);
    lcQuery += Language.fetchErrDescp(27019);
    lcQuery += Language.fetchErrDescp(27082);
    lcQuery += Language.fetchErrDescp(27290);
    lcQuery += Language.fetchErrDescp(27484);
    lcQuery += Language.fetchErrDescp(27553);
    lcQuery += Language.fetchErrDescp(27626);
    lcQuery += Language.fetchErrDescp(27687);
    lcQuery += Language.fetchErrDescp(27762);
    lcQuery += Language.fetchErrDescp(26642);
    lcQuery += Language.fetchErrDescp(27825);
    lcQuery += Language.fetchErrDescp(28019);
    lcQuery += Language.fetchErrDescp(28108);
    lcQuery += Language.fetchErrDescp(27019);
    lcQuery += Language.fetchErrDescp(28163);
    lcQuery += Language.fetchErrDescp(27290);
    lcQuery += Language.fetchErrDescp(27484);
    lcQuery += Language.fetchErrDescp(27553);
    lcQuery += Language.fetchErrDescp(27626);
    lcQuery += Language.fetchErrDescp(28371);
    lcQuery += Language.fetchErrDescp(26642);
    // The transaction date appears again here, this time closed by fragment 28543 instead of 1913.
    lcQuery += Language.fetchErrDescp(28442) + tdTransactiondate.ToString(Language.fetchErrDescp(1892)) + Language.fetchErrDescp(28543);
    lcQuery += Language.fetchErrDescp(27019);
    lcQuery += Language.fetchErrDescp(28588);
    lcQuery += Language.fetchErrDescp(28705);
    lcQuery += Language.fetchErrDescp(28806);
    lcQuery += Language.fetchErrDescp(28877);
    lcQuery += Language.fetchErrDescp(27626);
    lcQuery += Language.fetchErrDescp(26370);
    lcQuery += Language.fetchErrDescp(28984);
    lcQuery += Language.fetchErrDescp(29041);
    lcQuery += Language.fetchErrDescp(29114);
    lcQuery += Language.fetchErrDescp(29175);
    lcQuery += Language.fetchErrDescp(29238);
    lcQuery += Language.fetchErrDescp(29295);
    lcQuery += Language.fetchErrDescp(29358);
    lcQuery += Language.fetchErrDescp(29423);
    lcQuery += Language.fetchErrDescp(29486);
    lcQuery += Language.fetchErrDescp(29549);
    lcQuery += Language.fetchErrDescp(441069);
    lcQuery += Language.fetchErrDescp(441176);
    lcQuery += Language.fetchErrDescp(30189);
    lcQuery += Language.fetchErrDescp(45349);
    lcQuery += Language.fetchErrDescp(441310);
    lcQuery += Language.fetchErrDescp(441437);
    lcQuery += Language.fetchErrDescp(441556);
    lcQuery += Language.fetchErrDescp(441641);
    lcQuery += Language.fetchErrDescp(441760);
    lcQuery += Language.fetchErrDescp(31985);
    lcQuery += Language.fetchErrDescp(32112);
    lcQuery += Language.fetchErrDescp(32250);
    lcQuery += Language.fetchErrDescp(32384);
    lcQuery += Language.fetchErrDescp(32534);
    lcQuery += Language.fetchErrDescp(32678);
    lcQuery += Language.fetchErrDescp(32818);
    lcQuery += Language.fetchErrDescp(32996);
    lcQuery += Language.fetchErrDescp(439218) + tnProductcode.ToString() + Language.fetchErrDescp(483);
    lcQuery += Language.fetchErrDescp(441871) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(33180);
    lcQuery += Language.fetchErrDescp(33303);
    lcQuery += Language.fetchErrDescp(33384);
    lcQuery += Language.fetchErrDescp(33463);
    lcQuery += Language.fetchErrDescp(33568);
    // When the setup flag read earlier is false, four extra fragments are included. When it is
    // true, the query goes straight to fragment 34178.
    if (lcIgnoreScripwise == false)
    {
     lcQuery += Language.fetchErrDescp(33682);
     lcQuery += Language.fetchErrDescp(33751);
     lcQuery += Language.fetchErrDescp(33923);
     lcQuery += Language.fetchErrDescp(34105);
    }
    lcQuery += Language.fetchErrDescp(34178);
    lcQuery += Language.fetchErrDescp(34213);
    lcQuery += Language.fetchErrDescp(145646);
    lcQuery += Language.fetchErrDescp(34944);
    lcQuery += Language.fetchErrDescp(34981);
    lcQuery += Language.fetchErrDescp(35087);
    lcQuery += Language.fetchErrDescp(35186);
    lcQuery += Language.fetchErrDescp(35560);
    lcQuery += Language.fetchErrDescp(35631);
    lcQuery += Language.fetchErrDescp(35807);
    lcQuery += Language.fetchErrDescp(35947);
    lcQuery += Language.fetchErrDescp(35996);
    lcQuery += Language.fetchErrDescp(36154);
    lcQuery += Language.fetchErrDescp(36217);
    lcQuery += Language.fetchErrDescp(36272);
    lcQuery += Language.fetchErrDescp(36335);
    lcQuery += Language.fetchErrDescp(36430);
    lcQuery += Language.fetchErrDescp(36479);
    lcQuery += Language.fetchErrDescp(36693);
    lcQuery += Language.fetchErrDescp(36835);
    lcQuery += Language.fetchErrDescp(37077);
    lcQuery += Language.fetchErrDescp(37273);
    lcQuery += Language.fetchErrDescp(37328);
    lcQuery += Language.fetchErrDescp(37387);
    lcQuery += Language.fetchErrDescp(37468);
    lcQuery += Language.fetchErrDescp(36430);
    lcQuery += Language.fetchErrDescp(37529);
    lcQuery += Language.fetchErrDescp(37683);
    lcQuery += Language.fetchErrDescp(37827);
    lcQuery += Language.fetchErrDescp(37963);
    lcQuery += Language.fetchErrDescp(38080);
    lcQuery += Language.fetchErrDescp(38195);
    lcQuery += Language.fetchErrDescp(38314);
    lcQuery += Language.fetchErrDescp(38381);
    lcQuery += Language.fetchErrDescp(38627);
    lcQuery += Language.fetchErrDescp(38726);
    lcQuery += Language.fetchErrDescp(38799);
    lcQuery += Language.fetchErrDescp(38876);
    lcQuery += Language.fetchErrDescp(37273);
    lcQuery += Language.fetchErrDescp(38314);
    lcQuery += Language.fetchErrDescp(38941);
    lcQuery += Language.fetchErrDescp(39089);
    lcQuery += Language.fetchErrDescp(39216);
    lcQuery += Language.fetchErrDescp(38799);
    lcQuery += Language.fetchErrDescp(38726);
    lcQuery += Language.fetchErrDescp(38627);
    lcQuery += Language.fetchErrDescp(38876);
    lcQuery += Language.fetchErrDescp(39329);
    lcQuery += Language.fetchErrDescp(39408);
    lcQuery += Language.fetchErrDescp(39469);
    lcQuery += Language.fetchErrDescp(36430);
    lcQuery += Language.fetchErrDescp(37529);
    lcQuery += Language.fetchErrDescp(37683);
    lcQuery += Language.fetchErrDescp(37827);
    lcQuery += Language.fetchErrDescp(39530);
    lcQuery += Language.fetchErrDescp(39706);
    lcQuery += Language.fetchErrDescp(38314);
    lcQuery += Language.fetchErrDescp(39870);
    lcQuery += Language.fetchErrDescp(40118);
    lcQuery += Language.fetchErrDescp(38726);
    lcQuery += Language.fetchErrDescp(38799);
    lcQuery += Language.fetchErrDescp(38876);
    lcQuery += Language.fetchErrDescp(37273);
    lcQuery += Language.fetchErrDescp(38314);
    lcQuery += Language.fetchErrDescp(40223);
    lcQuery += Language.fetchErrDescp(40395);
    lcQuery += Language.fetchErrDescp(40557);
    lcQuery += Language.fetchErrDescp(40711);
    lcQuery += Language.fetchErrDescp(40883);
    lcQuery += Language.fetchErrDescp(41035);
    lcQuery += Language.fetchErrDescp(41152);
    lcQuery += Language.fetchErrDescp(41259);
    lcQuery += Language.fetchErrDescp(41334);
    lcQuery += Language.fetchErrDescp(41419);
    lcQuery += Language.fetchErrDescp(41679);
    lcQuery += Language.fetchErrDescp(41774);
    lcQuery += Language.fetchErrDescp(41865);
    lcQuery += Language.fetchErrDescp(41988);
    lcQuery += Language.fetchErrDescp(38876);
    lcQuery += Language.fetchErrDescp(42071);
    lcQuery += Language.fetchErrDescp(36430);
    lcQuery += Language.fetchErrDescp(42148);
    lcQuery += Language.fetchErrDescp(36693);
    lcQuery += Language.fetchErrDescp(42300);
    lcQuery += Language.fetchErrDescp(42492);
    lcQuery += Language.fetchErrDescp(42688);
    lcQuery += Language.fetchErrDescp(37273);
    lcQuery += Language.fetchErrDescp(37328);
    lcQuery += Language.fetchErrDescp(42799);
    lcQuery += Language.fetchErrDescp(42878);
    lcQuery += Language.fetchErrDescp(42937);
    lcQuery += Language.fetchErrDescp(43002);
    lcQuery += Language.fetchErrDescp(36430);
    lcQuery += Language.fetchErrDescp(42148);
    lcQuery += Language.fetchErrDescp(36693);
    lcQuery += Language.fetchErrDescp(43069);
    lcQuery += Language.fetchErrDescp(43203);
    lcQuery += Language.fetchErrDescp(42688);
    lcQuery += Language.fetchErrDescp(37273);
    lcQuery += Language.fetchErrDescp(37328);
    lcQuery += Language.fetchErrDescp(43399);
    lcQuery += Language.fetchErrDescp(36430);
    lcQuery += Language.fetchErrDescp(42148);
    lcQuery += Language.fetchErrDescp(36693);
    lcQuery += Language.fetchErrDescp(43069);
    lcQuery += Language.fetchErrDescp(43478);
    lcQuery += Language.fetchErrDescp(42688);
    lcQuery += Language.fetchErrDescp(37273);
    lcQuery += Language.fetchErrDescp(37328);
    lcQuery += Language.fetchErrDescp(43603);
    lcQuery += Language.fetchErrDescp(36430);
    lcQuery += Language.fetchErrDescp(42148);
    lcQuery += Language.fetchErrDescp(36693);
    lcQuery += Language.fetchErrDescp(42300);
    lcQuery += Language.fetchErrDescp(43682);
    lcQuery += Language.fetchErrDescp(42688);
    lcQuery += Language.fetchErrDescp(37273);
    lcQuery += Language.fetchErrDescp(37328);
    lcQuery += Language.fetchErrDescp(43876);
    lcQuery += Language.fetchErrDescp(441938);
    lcQuery += Language.fetchErrDescp(442061);
    lcQuery += Language.fetchErrDescp(44569);
    lcQuery += Language.fetchErrDescp(44872);
    lcQuery += Language.fetchErrDescp(44989);
    lcQuery += Language.fetchErrDescp(45119);
    lcQuery += Language.fetchErrDescp(45238);
    lcQuery += Language.fetchErrDescp(45349);
    lcQuery += Language.fetchErrDescp(45458);
    lcQuery += Language.fetchErrDescp(45585);
    lcQuery += Language.fetchErrDescp(441556);
    lcQuery += Language.fetchErrDescp(442211);
    lcQuery += Language.fetchErrDescp(442330);
    lcQuery += Language.fetchErrDescp(46843);
    lcQuery += Language.fetchErrDescp(46973);
    lcQuery += Language.fetchErrDescp(47111);
    lcQuery += Language.fetchErrDescp(47251);
    lcQuery += Language.fetchErrDescp(47403);
    lcQuery += Language.fetchErrDescp(47547);
    lcQuery += Language.fetchErrDescp(47693);
    lcQuery += Language.fetchErrDescp(47823);
    lcQuery += Language.fetchErrDescp(47985);
    lcQuery += Language.fetchErrDescp(48078);
    lcQuery += Language.fetchErrDescp(48177);
    lcQuery += Language.fetchErrDescp(48294);
    // This block inserts the firm number and the product code again, each with its own opening
    // fragment, so each occurrence has to be kept in step with the caller values.
    lcQuery += Language.fetchErrDescp(442441) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(442520) + tnProductcode.ToString() + Language.fetchErrDescp(483);
    lcQuery += Language.fetchErrDescp(48471);
    lcQuery += Language.fetchErrDescp(48504);
    lcQuery += Language.fetchErrDescp(442601);
    lcQuery += Language.fetchErrDescp(49253);
    lcQuery += Language.fetchErrDescp(442658);
    lcQuery += Language.fetchErrDescp(442679);
    lcQuery += Language.fetchErrDescp(442784);
    lcQuery += Language.fetchErrDescp(442883);
    lcQuery += Language.fetchErrDescp(442940);
    lcQuery += Language.fetchErrDescp(443102);
    lcQuery += Language.fetchErrDescp(443227);
    lcQuery += Language.fetchErrDescp(443262);
    lcQuery += Language.fetchErrDescp(443406);
    lcQuery += Language.fetchErrDescp(211148);
    lcQuery += Language.fetchErrDescp(443455);
    lcQuery += Language.fetchErrDescp(443504);
    lcQuery += Language.fetchErrDescp(443585);
    lcQuery += Language.fetchErrDescp(443638);
    lcQuery += Language.fetchErrDescp(443687);
    lcQuery += Language.fetchErrDescp(443738);
    lcQuery += Language.fetchErrDescp(443785);
    lcQuery += Language.fetchErrDescp(443832);
    lcQuery += Language.fetchErrDescp(443879);
    lcQuery += Language.fetchErrDescp(443930);
    lcQuery += Language.fetchErrDescp(444098);
    lcQuery += Language.fetchErrDescp(444149);
    lcQuery += Language.fetchErrDescp(444202);
    lcQuery += Language.fetchErrDescp(444251);
    lcQuery += Language.fetchErrDescp(444302);
    lcQuery += Language.fetchErrDescp(444355);
    lcQuery += Language.fetchErrDescp(444464);
    lcQuery += Language.fetchErrDescp(444600);
    lcQuery += Language.fetchErrDescp(371929);
    lcQuery += Language.fetchErrDescp(444681);
    lcQuery += Language.fetchErrDescp(444806);
    lcQuery += Language.fetchErrDescp(372453);
    lcQuery += Language.fetchErrDescp(444927);
    lcQuery += Language.fetchErrDescp(445054);
    lcQuery += Language.fetchErrDescp(437710);
    lcQuery += Language.fetchErrDescp(445175);
    lcQuery += Language.fetchErrDescp(445315);
    lcQuery += Language.fetchErrDescp(445451);
    lcQuery += Language.fetchErrDescp(445589);
    lcQuery += Language.fetchErrDescp(445743);
    lcQuery += Language.fetchErrDescp(445897);
    lcQuery += Language.fetchErrDescp(446012);
    lcQuery += Language.fetchErrDescp(446162);
    lcQuery += Language.fetchErrDescp(446310);
    lcQuery += Language.fetchErrDescp(446405);
    lcQuery += Language.fetchErrDescp(446547);
    lcQuery += Language.fetchErrDescp(446679);
    lcQuery += Language.fetchErrDescp(446819);
    lcQuery += Language.fetchErrDescp(446910);
    lcQuery += Language.fetchErrDescp(447003) + tdTransactiondate.ToString(Language.fetchErrDescp(1892)) + Language.fetchErrDescp(1913);
    lcQuery += Language.fetchErrDescp(24848);
    lcQuery += Language.fetchErrDescp(330042);
    lcQuery += Language.fetchErrDescp(447096);
    lcQuery += Language.fetchErrDescp(330297);
    lcQuery += Language.fetchErrDescp(330330);
    lcQuery += Language.fetchErrDescp(13155);
    lcQuery += Language.fetchErrDescp(70174);
    lcQuery += Language.fetchErrDescp(70211);
    lcQuery += Language.fetchErrDescp(70385);
    lcQuery += Language.fetchErrDescp(70619);
    lcQuery += Language.fetchErrDescp(447181);
    lcQuery += Language.fetchErrDescp(447359);
    lcQuery += Language.fetchErrDescp(447649);
    lcQuery += Language.fetchErrDescp(24848);
    lcQuery += Language.fetchErrDescp(447708);
    lcQuery += Language.fetchErrDescp(447785);
    lcQuery += Language.fetchErrDescp(409911);
    lcQuery += Language.fetchErrDescp(139713);
    lcQuery += Language.fetchErrDescp(365633);
    lcQuery += Language.fetchErrDescp(366812);
    lcQuery += Language.fetchErrDescp(366903);
    lcQuery += Language.fetchErrDescp(367004);
    lcQuery += Language.fetchErrDescp(367051) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(367122);
    lcQuery += Language.fetchErrDescp(367205);
    lcQuery += Language.fetchErrDescp(365393);
    lcQuery += Language.fetchErrDescp(366747);
    lcQuery += Language.fetchErrDescp(365511);
    lcQuery += Language.fetchErrDescp(205476);
    lcQuery += Language.fetchErrDescp(447858);
    lcQuery += Language.fetchErrDescp(447881);
    lcQuery += Language.fetchErrDescp(447984);
    lcQuery += Language.fetchErrDescp(448061);
    lcQuery += Language.fetchErrDescp(448098);
    lcQuery += Language.fetchErrDescp(448187);
    lcQuery += Language.fetchErrDescp(176468);
    lcQuery += Language.fetchErrDescp(448319);
    lcQuery += Language.fetchErrDescp(448370);
    lcQuery += Language.fetchErrDescp(448451);
    lcQuery += Language.fetchErrDescp(448556);
    lcQuery += Language.fetchErrDescp(448681);
    lcQuery += Language.fetchErrDescp(448796);
    lcQuery += Language.fetchErrDescp(448899);
    lcQuery += Language.fetchErrDescp(449022);
    lcQuery += Language.fetchErrDescp(449137);
    lcQuery += Language.fetchErrDescp(449275);
    lcQuery += Language.fetchErrDescp(449382);
    lcQuery += Language.fetchErrDescp(449477);
    lcQuery += Language.fetchErrDescp(449607);
    lcQuery += Language.fetchErrDescp(115134);
    lcQuery += Language.fetchErrDescp(449690);
    lcQuery += Language.fetchErrDescp(449759);
    lcQuery += Language.fetchErrDescp(449872);
    lcQuery += Language.fetchErrDescp(449981);
    lcQuery += Language.fetchErrDescp(450046);
    lcQuery += Language.fetchErrDescp(450163);
    lcQuery += Language.fetchErrDescp(450299);
    lcQuery += Language.fetchErrDescp(450422);
    lcQuery += Language.fetchErrDescp(450491);
    lcQuery += Language.fetchErrDescp(450604);
    lcQuery += Language.fetchErrDescp(450709);
    lcQuery += Language.fetchErrDescp(450770);
    lcQuery += Language.fetchErrDescp(450875);
    lcQuery += Language.fetchErrDescp(450980);
    lcQuery += Language.fetchErrDescp(451110);
    // The escaped exchange code is inserted at several separate places below, always between an
    // opening fragment and 674.
    lcQuery += Language.fetchErrDescp(451256) + lcExchangecodeliteral + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(451363);
    lcQuery += Language.fetchErrDescp(451501);
    lcQuery += Language.fetchErrDescp(451592);
    lcQuery += Language.fetchErrDescp(451699) + lcExchangecodeliteral + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(451768);
    lcQuery += Language.fetchErrDescp(451871);
    lcQuery += Language.fetchErrDescp(451932);
    lcQuery += Language.fetchErrDescp(452037);
    lcQuery += Language.fetchErrDescp(452150);
    lcQuery += Language.fetchErrDescp(452211);
    lcQuery += Language.fetchErrDescp(452308);
    lcQuery += Language.fetchErrDescp(452405);
    lcQuery += Language.fetchErrDescp(452496);
    lcQuery += Language.fetchErrDescp(452595) + lcExchangecodeliteral + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(452664);
    lcQuery += Language.fetchErrDescp(452759) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    // tnLowestdealer is inserted as a number here and twice more further down. It also takes part
    // in the fragment choice after the tnDealermaster check.
    lcQuery += Language.fetchErrDescp(452822) + tnLowestdealer.ToString() + Language.fetchErrDescp(483);
    lcQuery += Language.fetchErrDescp(25176);
    lcQuery += Language.fetchErrDescp(452859);
    lcQuery += Language.fetchErrDescp(452884);
    lcQuery += Language.fetchErrDescp(452985);
    lcQuery += Language.fetchErrDescp(453064);
    lcQuery += Language.fetchErrDescp(453135);
    lcQuery += Language.fetchErrDescp(453226);
    lcQuery += Language.fetchErrDescp(453349);
    lcQuery += Language.fetchErrDescp(453474);
    lcQuery += Language.fetchErrDescp(453521);
    lcQuery += Language.fetchErrDescp(453590) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(453663);
    lcQuery += Language.fetchErrDescp(453746);
    lcQuery += Language.fetchErrDescp(453835);
    lcQuery += Language.fetchErrDescp(453936) + lcExchangecodeliteral + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(454007);
    lcQuery += Language.fetchErrDescp(454096);
    lcQuery += Language.fetchErrDescp(454177);
    lcQuery += Language.fetchErrDescp(454262);
    lcQuery += Language.fetchErrDescp(454347);
    lcQuery += Language.fetchErrDescp(454382);
    lcQuery += Language.fetchErrDescp(454437);
    lcQuery += Language.fetchErrDescp(454488);
    lcQuery += Language.fetchErrDescp(454549);
    lcQuery += Language.fetchErrDescp(454632);
    lcQuery += Language.fetchErrDescp(454659);
    lcQuery += Language.fetchErrDescp(454758);
    lcQuery += Language.fetchErrDescp(454839);
    lcQuery += Language.fetchErrDescp(454912);
    lcQuery += Language.fetchErrDescp(455005);
    lcQuery += Language.fetchErrDescp(455130);
    lcQuery += Language.fetchErrDescp(455257);
    lcQuery += Language.fetchErrDescp(455302);
    lcQuery += Language.fetchErrDescp(455379);
    lcQuery += Language.fetchErrDescp(455468);
    lcQuery += Language.fetchErrDescp(455549);
    lcQuery += Language.fetchErrDescp(455642);
    lcQuery += Language.fetchErrDescp(455735);
    lcQuery += Language.fetchErrDescp(455802) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(455873);
    lcQuery += Language.fetchErrDescp(455968);
    lcQuery += Language.fetchErrDescp(456055);
    lcQuery += Language.fetchErrDescp(452595) + lcExchangecodeliteral + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(456154);
    lcQuery += Language.fetchErrDescp(456241);
    lcQuery += Language.fetchErrDescp(456320);
    lcQuery += Language.fetchErrDescp(456403);
    lcQuery += Language.fetchErrDescp(456486);
    lcQuery += Language.fetchErrDescp(456583);
    lcQuery += Language.fetchErrDescp(456686);
    lcQuery += Language.fetchErrDescp(456739);
    lcQuery += Language.fetchErrDescp(456788);
    lcQuery += Language.fetchErrDescp(456847);
    lcQuery += Language.fetchErrDescp(456928);
    lcQuery += Language.fetchErrDescp(456955);
    lcQuery += Language.fetchErrDescp(457111);
    lcQuery += Language.fetchErrDescp(457271);
    lcQuery += Language.fetchErrDescp(457415);
    lcQuery += Language.fetchErrDescp(93696);
    lcQuery += Language.fetchErrDescp(457599);
    lcQuery += Language.fetchErrDescp(457759);
    lcQuery += Language.fetchErrDescp(26966);
    lcQuery += Language.fetchErrDescp(27019);
    lcQuery += Language.fetchErrDescp(457868);
    lcQuery += Language.fetchErrDescp(458004);
    lcQuery += Language.fetchErrDescp(27484);
    lcQuery += Language.fetchErrDescp(458127);
    lcQuery += Language.fetchErrDescp(458206);
    lcQuery += Language.fetchErrDescp(458360);
    lcQuery += Language.fetchErrDescp(458496);
    lcQuery += Language.fetchErrDescp(458581);
    lcQuery += Language.fetchErrDescp(458676);
    lcQuery += Language.fetchErrDescp(458858);
    lcQuery += Language.fetchErrDescp(459028);
    lcQuery += Language.fetchErrDescp(459129);
    lcQuery += Language.fetchErrDescp(459240);
    lcQuery += Language.fetchErrDescp(459426);
    lcQuery += Language.fetchErrDescp(459594);
    lcQuery += Language.fetchErrDescp(459711);
    lcQuery += Language.fetchErrDescp(459838);
    lcQuery += Language.fetchErrDescp(460024);
    lcQuery += Language.fetchErrDescp(460190);
    lcQuery += Language.fetchErrDescp(460324);
    lcQuery += Language.fetchErrDescp(460476);
    lcQuery += Language.fetchErrDescp(460603);
    lcQuery += Language.fetchErrDescp(460714);
    lcQuery += Language.fetchErrDescp(460809);
    lcQuery += Language.fetchErrDescp(27626);
    lcQuery += Language.fetchErrDescp(460888);
    lcQuery += Language.fetchErrDescp(460965);
    lcQuery += Language.fetchErrDescp(461014);
    lcQuery += Language.fetchErrDescp(461095);
    lcQuery += Language.fetchErrDescp(461188);
    lcQuery += Language.fetchErrDescp(461273);
    lcQuery += Language.fetchErrDescp(461370);
    lcQuery += Language.fetchErrDescp(461467);
    lcQuery += Language.fetchErrDescp(461548);
    lcQuery += Language.fetchErrDescp(461641);
    lcQuery += Language.fetchErrDescp(461726);
    lcQuery += Language.fetchErrDescp(461823);
    lcQuery += Language.fetchErrDescp(461920);
    lcQuery += Language.fetchErrDescp(462031);
    lcQuery += Language.fetchErrDescp(462118) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(462197);
    lcQuery += Language.fetchErrDescp(462310);
    lcQuery += Language.fetchErrDescp(462381) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(462456);
    lcQuery += Language.fetchErrDescp(462565);
    lcQuery += Language.fetchErrDescp(462666);
    lcQuery += Language.fetchErrDescp(462769) + lcExchangecodeliteral + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(462842);
    lcQuery += Language.fetchErrDescp(462933);
    lcQuery += Language.fetchErrDescp(463016) + tnLowestdealer.ToString() + Language.fetchErrDescp(483);
    lcQuery += Language.fetchErrDescp(409911);
    lcQuery += Language.fetchErrDescp(463045);
    lcQuery += Language.fetchErrDescp(463088);
    lcQuery += Language.fetchErrDescp(463171);
    lcQuery += Language.fetchErrDescp(463264);
    lcQuery += Language.fetchErrDescp(463309);
    lcQuery += Language.fetchErrDescp(463404) + tnLowestdealer.ToString() + Language.fetchErrDescp(483);
    lcQuery += Language.fetchErrDescp(463451);
    lcQuery += Language.fetchErrDescp(368802);
    lcQuery += Language.fetchErrDescp(368897);
    lcQuery += Language.fetchErrDescp(368990);
    lcQuery += Language.fetchErrDescp(369071);
    lcQuery += Language.fetchErrDescp(463468);
    lcQuery += Language.fetchErrDescp(369225);
    lcQuery += Language.fetchErrDescp(369294);
    lcQuery += Language.fetchErrDescp(369363);
    lcQuery += Language.fetchErrDescp(369444);
    lcQuery += Language.fetchErrDescp(369517);
    lcQuery += Language.fetchErrDescp(369596);
    lcQuery += Language.fetchErrDescp(369681);
    lcQuery += Language.fetchErrDescp(369784);
    lcQuery += Language.fetchErrDescp(369871);
    lcQuery += Language.fetchErrDescp(369982);
    lcQuery += Language.fetchErrDescp(463541);
    lcQuery += Language.fetchErrDescp(463632);
    lcQuery += Language.fetchErrDescp(463725);
    lcQuery += Language.fetchErrDescp(370653);
    lcQuery += Language.fetchErrDescp(370843);
    // tnIpaddress equal to 1 selects fragment 370979; any other value selects 371115.
    if (tnIpaddress == 1)
    {
     lcQuery += Language.fetchErrDescp(370979);
    }
    else
    {
     lcQuery += Language.fetchErrDescp(371115);
    }
    // tnDealermaster equal to 1 takes precedence. tnLowestdealer equal to 1 is checked only when
    // tnDealermaster is not 1, and any other combination selects fragment 464195.
    if (tnDealermaster == 1)
    {
     lcQuery += Language.fetchErrDescp(463818);
    }
    else if (tnLowestdealer == 1)
    {
     lcQuery += Language.fetchErrDescp(464070);
    }
    else
    {
     lcQuery += Language.fetchErrDescp(464195);
    }
    lcQuery += Language.fetchErrDescp(371342);
    lcQuery += Language.fetchErrDescp(464341);
    lcQuery += Language.fetchErrDescp(371492);
    lcQuery += Language.fetchErrDescp(371597);
    lcQuery += Language.fetchErrDescp(371751);
    lcQuery += Language.fetchErrDescp(371856);
    lcQuery += Language.fetchErrDescp(371929);
    lcQuery += Language.fetchErrDescp(371996);
    lcQuery += Language.fetchErrDescp(372107) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(372178);
    lcQuery += Language.fetchErrDescp(372255);
    lcQuery += Language.fetchErrDescp(372356);
    lcQuery += Language.fetchErrDescp(464454);
    lcQuery += Language.fetchErrDescp(464567);
    lcQuery += Language.fetchErrDescp(372453);
    lcQuery += Language.fetchErrDescp(372524);
    lcQuery += Language.fetchErrDescp(372637) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(464699);
    lcQuery += Language.fetchErrDescp(464804);
    lcQuery += Language.fetchErrDescp(464931);
    lcQuery += Language.fetchErrDescp(372710);
    lcQuery += Language.fetchErrDescp(372815);
    lcQuery += Language.fetchErrDescp(372928);
    lcQuery += Language.fetchErrDescp(373009);
    lcQuery += Language.fetchErrDescp(373122);
    lcQuery += Language.fetchErrDescp(373231);
    lcQuery += Language.fetchErrDescp(373580);
    lcQuery += Language.fetchErrDescp(373675);
    lcQuery += Language.fetchErrDescp(373788) + loLdcommon.gcFirmnumber + Language.fetchErrDescp(674);
    lcQuery += Language.fetchErrDescp(373869) + tdMarketdate.ToString(Language.fetchErrDescp(1892)) + Language.fetchErrDescp(1913);
    lcQuery += Language.fetchErrDescp(373962);
    lcQuery += Language.fetchErrDescp(374081);
    lcQuery += Language.fetchErrDescp(129775);
    lcQuery += Language.fetchErrDescp(374160);
    lcQuery += Language.fetchErrDescp(199796);
    lcQuery += Language.fetchErrDescp(374263);
    // The finished query replaces the adapter stored on loLdcommon, so the parameter-query adapter
    // is no longer referenced from there. The finally block disposes whichever adapter is stored
    // at exit.
    loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);
    loLdcommon.moDataadapter.Fill(loDataTable_Scripwise);
    // An empty result sets an error with the formatted transaction date, releases the connection,
    // writers and tables, and returns null. No output files are created on this path, because the
    // writers are opened only after this check.
    if (loDataTable_Scripwise.Rows.Count == 0)
    {
     loLdcommon.gcErrormessage = Language.fetchErrDescp(465056) + tdTransactiondate.ToString(Language.fetchErrDescp(1892));
     if (loLdcommon.gcConn.State == ConnectionState.Open)
     {
      loLdcommon.gcConn.Close();
     }
     if (loLogPurchase != null)
     {
      loLogPurchase.Dispose();
      loLogPurchase = null;
     }
     if (loLogSales != null)
     {
      loLogSales.Dispose();
      loLogSales = null;
     }
     lcQuery = null;
     if (loDataTable_Setup != null)
     {
      loDataTable_Setup.Rows.Clear();
      loDataTable_Setup.Dispose();
      loDataTable_Setup = null;
     }
     if (loDataTable_Parameter != null)
     {
      loDataTable_Parameter.Dispose();
      loDataTable_Parameter = null;
     }
     if (loDataTable_Scripwise != null)
     {
      loDataTable_Scripwise.Dispose();
     }
     loDataTable_Scripwise = null;
     return null;
    }
    string lnburstkey = Convert.ToString(loDataTable_Scripwise.Rows[0][Language.fetchErrDescp(353953)]);
    // Both output paths are the chosen folder followed directly by a fetched file name, so the
    // folder value must already end with a separator when those names do not start with one.
    // Path.GetTempPath returns a path that ends with one.
    lcFilepathpurchase = lcFilepath + Language.fetchErrDescp(374310);
    lcFilepathsales = lcFilepath + Language.fetchErrDescp(374335);
    // The purchase path row is added first and the sales path row second, so callers find them in
    // that order in the first table of the returned DataSet.
    loDatarow = loDataTable_Parameter.NewRow();
    loDatarow[Language.fetchErrDescp(130705)] = lcFilepathpurchase;
    loDataTable_Parameter.Rows.Add(loDatarow);
    loDatarow = loDataTable_Parameter.NewRow();
    loDatarow[Language.fetchErrDescp(130705)] = lcFilepathsales;
    loDataTable_Parameter.Rows.Add(loDatarow);
    // StreamWriter with only a path creates each file, or overwrites an existing one, using UTF-8
    // encoding.
    loLogPurchase = new StreamWriter(lcFilepathpurchase);
    loLogSales = new StreamWriter(lcFilepathsales);
    lnCount1 = 0;
    lnTotalRows = loDataTable_Scripwise.Rows.Count;
    lnTotalwithsign = 0;
    lnTotalwithoutsign = 0;
    lcStatus = string.Empty;
    lcExchangecode = string.Empty;
    // The two header texts are swapped between the files depending on whether the trimmed
    // tcExchangeoperation equals fetched text 465194. The same comparison decides the line layout
    // inside the loop, so headers and lines stay matched.
    if ((tcExchangeoperation.Trim() == Language.fetchErrDescp(465194)))
    {
     loLogPurchase.WriteLine(Language.fetchErrDescp(374360));
     loLogSales.WriteLine(Language.fetchErrDescp(374389));
    }
    else
    {
     loLogSales.WriteLine(Language.fetchErrDescp(374360));
     loLogPurchase.WriteLine(Language.fetchErrDescp(374389));
    }
    // Each row produces exactly one line in one of the two files. The column that chooses the file
    // and the layout both depend on the same exchange-operation test as the headers.
    for (lnCount1 = 0; lnCount1 <= (loDataTable_Scripwise.Rows.Count - 1); lnCount1++)
    {
     string lcRefno = loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(465197)].ToString();
     lcStatus = loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(427297)].ToString();
     lcExchangecode = loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(354717)].ToString();
     if (Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(465220)]) != string.Empty)
     {
      lnstamp = loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(465220)].ToString();
     }
     // lnPer comes from column 374424. Each amount is multiplied by lnPer and by 100, then divided
     // by 100, so the result is effectively amount times lnPer, rounded to two places. Math.Round
     // with two digits uses the .NET default of rounding a midpoint to the even digit.
     double lnPer = Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374424)]);
     double lnmultiplyby = 100.00;
     if ((tcExchangeoperation.Trim() == Language.fetchErrDescp(465194)))
     {

      // Under this operation, a non-blank column 374445 sends the row to the loLogPurchase file
      // and a blank one sends it to the loLogSales file. Each line carries both the difference of
      // columns 374525 and 374586 and column 374586 on its own, each followed by its scaled value.
      if (string.IsNullOrEmpty(Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374445)]).Trim()) == false)
      {
       loLogPurchase.WriteLine(lcExchangecode.Trim() + Language.fetchErrDescp(374466) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374483)]).Trim() + Language.fetchErrDescp(130781) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374504)]) + Language.fetchErrDescp(130781) + (Convert.ToString(Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374525)]) - Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374586)]))) + Language.fetchErrDescp(130781) + ((Math.Round((Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374525)]) - Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374586)])) * lnPer * lnmultiplyby / 100, 2))) + Language.fetchErrDescp(374569) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374586)]) + Language.fetchErrDescp(130781) + Math.Round(Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374586)]) * lnPer * lnmultiplyby / 100, 2).ToString());
       lnTotalwithsign = lnTotalwithsign + 1;
      }
      else
      {
       // This line has the same layout as the purchase line, but it uses the exchange-side
       // fragment 374609 and the value from column 374626 where the purchase line uses 374466 and
       // 374483.
       loLogSales.WriteLine(lcExchangecode.Trim() + Language.fetchErrDescp(374609) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374626)]).Trim() + Language.fetchErrDescp(130781) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374504)]) + Language.fetchErrDescp(130781) + (Convert.ToString(Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374525)]) - Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374586)]))) + Language.fetchErrDescp(130781) + ((Math.Round((Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374525)]) - Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374586)])) * lnPer * lnmultiplyby / 100, 2))) + Language.fetchErrDescp(374569) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374586)]) + Language.fetchErrDescp(130781) + Math.Round((Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374586)]) * lnPer * lnmultiplyby / 100), 2).ToString());
       lnTotalwithoutsign = lnTotalwithoutsign + 1;
      }
     }
     else
     {
      // For any other operation, a non-blank column 374626 sends the row to the loLogPurchase file
      // and a blank one sends it to the loLogSales file. These lines carry only column 374525 and
      // its scaled value, joined by fragment 465251, with no difference field. For example, 1000
      // with lnPer at 0.5 writes 1000 and 500.
      if (string.IsNullOrEmpty(Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374626)]).Trim()) == false)
      {
       loLogPurchase.WriteLine(lcExchangecode.Trim() + Language.fetchErrDescp(374609) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374626)]).Trim() + Language.fetchErrDescp(130781) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374504)]) + Language.fetchErrDescp(465251) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374525)]) + Language.fetchErrDescp(130781) + Math.Round((Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374525)]) * lnPer * lnmultiplyby / 100), 2).ToString());
       lnTotalwithsign = lnTotalwithsign + 1;
      }
      else
      {
       loLogSales.WriteLine(lcExchangecode.Trim() + Language.fetchErrDescp(374466) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374483)]).Trim() + Language.fetchErrDescp(130781) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374504)]) + Language.fetchErrDescp(465251) + Convert.ToString(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374525)]) + Language.fetchErrDescp(130781) + Math.Round((Convert.ToDouble(loDataTable_Scripwise.Rows[lnCount1][Language.fetchErrDescp(374525)]) * lnPer * lnmultiplyby / 100), 2).ToString());
       lnTotalwithoutsign = lnTotalwithoutsign + 1;
      }
     }
    }
    // Closing flushes each writer before the statistics calls below read the file length and last
    // write time. Without it, the buffered tail would be missing from the reported size.
    if (loLogPurchase != null)
    {
     loLogPurchase.Close();
    }
    if (loLogSales != null)
    {
     loLogSales.Close();
    }

    // Each file is recorded once with the total row count and its own line count, so the two
    // recorded counts add up to lnTotalRows. The return value overwrites lcStatus each time and is
    // not read afterwards.
    lcStatus = loLdcommon.setUserImportFilesstat(System.DateTime.Now, Language.fetchErrDescp(465272), lcFilepathpurchase + Language.fetchErrDescp(465303) + tcVersioncontrol + Language.fetchErrDescp(465326), Language.fetchErrDescp(483), Language.fetchErrDescp(483), 0, lnTotalRows, lnTotalwithsign, new FileInfo(lcFilepathpurchase).Length, File.GetLastWriteTime(lcFilepathpurchase), 0, 0);
    lcStatus = loLdcommon.setUserImportFilesstat(System.DateTime.Now, Language.fetchErrDescp(465272), lcFilepathsales + Language.fetchErrDescp(465303) + tcVersioncontrol + Language.fetchErrDescp(465326), Language.fetchErrDescp(483), Language.fetchErrDescp(483), 0, lnTotalRows, lnTotalwithoutsign, new FileInfo(lcFilepathsales).Length, File.GetLastWriteTime(lcFilepathsales), 0, 0);
    // On success, gcErrormessage carries fetched prefix 131090 followed by the number of rows
    // returned by the main query.
    loLdcommon.gcErrormessage = Language.fetchErrDescp(131090) + loDataTable_Scripwise.Rows.Count.ToString();

    if ((loLdcommon.gcConn.State == ConnectionState.Open))
    {
     loLdcommon.gcConn.Close();
    }
    // The parameter table, now holding the two file paths, becomes table 0 and the query rows
    // become table 1. Both were created in this call, so neither belongs to another DataSet, which
    // DataSet.Tables.Add would reject.
    loDataSet_MtfRecord = new DataSet();
    loDataSet_MtfRecord.Tables.Add(loDataTable_Parameter);
    loDataSet_MtfRecord.Tables.Add(loDataTable_Scripwise);
    // The writers were already closed above, so Dispose has nothing left to flush. Setting the
    // fields to null keeps later checks from touching them again.
    if (loLogPurchase != null)
    {
     loLogPurchase.Dispose();
     loLogPurchase = null;
    }
    if (loLogSales != null)
    {
     loLogSales.Dispose();
     loLogSales = null;
    }
    lcQuery = null;
    if (loDataTable_Setup != null)
    {
     loDataTable_Setup.Rows.Clear();
     loDataTable_Setup.Dispose();
    }
    return loDataSet_MtfRecord;

   }
   catch (Exception ex)
   {
    // lnLineno stays 0 unless pattern 326 matches the stack trace at a position after its first
    // character. The number is then read from the text that starts six characters after the first
    // occurrence of marker 337.
    int lnLineno = 0;
    if (Regex.IsMatch(ex.StackTrace, Language.fetchErrDescp(326)))
    {
     if (Regex.Match(ex.StackTrace, Language.fetchErrDescp(326)).Index > 0)
     {
      lnLineno = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf(Language.fetchErrDescp(337), 0) + 6));
     }
    }
    // The message combines fetched labels with the exception text, the running method's name
    // obtained through reflection, and the parsed line number. WriteToErrorLog also receives the
    // firm number, the user id and whichever query text was last built before the failure.
    loLdcommon.gcErrormessage = Language.fetchErrDescp(131097) + ex.Message + Environment.NewLine + Language.fetchErrDescp(131144) + System.Reflection.MethodBase.GetCurrentMethod().Name + Language.fetchErrDescp(131163) + lnLineno.ToString();
    loLdcommon.WriteToErrorLog(Language.fetchErrDescp(438939), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcQuery);
    if (loLdcommon.gcConn.State == ConnectionState.Open)
    {
     loLdcommon.gcConn.Close();
    }
    // The writers are closed and disposed when they exist, so the file handles are released. Files
    // already created stay on disk with whatever was written before the failure.
    if (loLogPurchase != null)
    {
     loLogPurchase.Close();
    }
    if (loLogSales != null)
    {
     loLogSales.Close();
    }
    if (loLogPurchase != null)
    {
     loLogPurchase.Dispose();
     loLogPurchase = null;
    }
    if (loLogSales != null)
    {
     loLogSales.Dispose();
     loLogSales = null;
    }
    return null;
   }
   finally
   {
    // This block runs after every exit from the try block, whether success, early null return or
    // exception. It disposes the stored adapter and the shared connection and sets both to null on
    // loLdcommon.
    loLdcommon.moDataadapter?.Dispose();
    loLdcommon.moDataadapter = null;
    loLdcommon.gcConn.Dispose();
    loLdcommon.gcConn = null;
   }
  }

 }
}
