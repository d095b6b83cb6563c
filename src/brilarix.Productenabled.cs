/*
 * Exports products and their pack-level variants for a firm from an Oracle database to a
 * comma-separated text file, and returns the rows as a DataTable. Productenabled builds one SELECT
 * as text: union branches turn each product, and each of its form, inner pack, unit pack and
 * default-string values, into a 13-character key paired with a 9-character firm. An outer filter
 * then keeps rows for the current firm and the chosen holder firm, subject to the activity, date,
 * client and provider switches. The firm filter and client values are bound by name. The
 * connection in loLdcommon must be open on entry; the finally block disposes it and sets gcConn to
 * null, and status text is left in gcErrormessage.
 */
using System;
using System.IO;
using System.Resources;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using BLL;

namespace brilarix
{
    public partial class brilarix : BllDisposable
    {
        /// <summary>
        /// Returns the filled table, with the file path in tcProductfile, or null with
        /// tcProductfile null and the reason in gcErrormessage. tcFirmfilter is used here as a
        /// single firm value, bound as one parameter.
        /// </summary>
        public DataTable Productenabled(string tcFilepath, Ldcommon.ldclasslibrary loLdcommon, int tnEntireclient, string tcClientlike, int tnOnlyactiveclient, string tcFirmfilter, out string tcProductfile,
                                         string tcVersionnumber, int tnTimeselection, DateTime tdStartdate, DateTime tdEnddate, int tnIgnoreprovider, int tnUserdefined, int tnOnlymodified, int tnProductwisefile, int tnIgnoresuffix)
        {
            // This check returns before the try block, so the finally block does not run and the
            // connection stays as given.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Oracle server is down.";
                tcProductfile = null;
                return null;
            }

            // A 32-bit process on a 64-bit system is refused. The connection is closed but, being
            // outside the try block, not disposed.
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                loLdcommon.gcErrormessage = "Install the 64 bit RENRALIA and run. ";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                tcProductfile = null;
                return null;
            }

            // These are declared before the try block so the catch and finally blocks can release
            // the writer and command, and so the catch can log the SQL text.
            StreamWriter loStreamwriter = null;
            string strStrsql = String.Empty;
            OracleCommand loCommand = null;

            try
            {
                string lcFilepath;
                // A blank or whitespace path falls back to the current user's temp folder.
                if (tcFilepath.Trim() == "")
                {
                    lcFilepath = Path.GetTempPath();
                }
                else
                {
                    lcFilepath = tcFilepath.Trim();
                }
                // A missing folder is created along with its parents. A failure is logged and
                // returns null, and that return still runs the finally block, which disposes the
                // connection.
                if (!Directory.Exists(lcFilepath))
                {
                    try
                    {
                        Directory.CreateDirectory(lcFilepath);
                    }
                    catch (Exception loEx)
                    {
                        loLdcommon.gcErrormessage = "Export path " + lcFilepath + " does not exist and could not be created.";
                        loLdcommon.WriteToErrorLog("", loEx.StackTrace, loLdcommon.gcErrormessage, "", "", strStrsql);

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        tcProductfile = null;
                        return null;
                    }
                }

                string lcDatestring = String.Empty;
                // With tnTimeselection 1 the product's lmodified date, cut to the day, must fall
                // within tdStartdate and tdEnddate inclusive. Dates are written as dd-MM-yyyy and
                // read back with the same mask, so their times are dropped. The clause is applied
                // in the outer filter.
                if (tnTimeselection == 1)
                {
                    lcDatestring = " and trunc(a.lmodified) >= to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    lcDatestring = lcDatestring + " and trunc(a.lmodified) <= to_date('" + tdEnddate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                }

                // the product and pack rows, with what the filters read
                string lcPacksource = " a.product as code, a.producttype, a.firm as keeper, b.firm as holder, a.lmodified, a.inactive from prodmaster a, prodfirm b where b.product = a.product";

                string lcExportfile = string.Empty;
                // The name carries the user id and a 12-hour timestamp with an AM/PM marker, to
                // the second. Two exports by one user within a second share a name, and the later
                // one overwrites the file.
                lcExportfile = Path.Combine(lcFilepath, "Product_userimportfile_" + loLdcommon.gcUserid.Trim() + "_" + DateTime.Now.ToString("dd-MM-yyyy hh-mm-ss tt") + ".txt");

                DataTable loData = new DataTable();

                // The statement is an outer select over a derived table a. The branches below fill
                // its product, firm, code, producttype, keeper, holder, lmodified and inactive
                // columns, which the outer filters read by those names.
                strStrsql = strStrsql + "select ";  
                strStrsql = strStrsql + "* from (select";
                strStrsql = strStrsql + " patindex('%[^ 0]%',trim(a.product))," ;

                // With tnUserdefined 0 the derived table is a union of eight branches, each giving
                // a product key zero-padded to 13 characters. The keys are the product alone, then
                // the product followed by its form, inner pack or unit pack, each once for pack
                // rows without a master and once for rows with one, and finally the product's
                // default string. A pack level yields a row only when that level is set.
                if (tnUserdefined == 0)
                {
                    strStrsql = strStrsql + " a.product, a.producttype, a.firm from (select";
                    strStrsql = strStrsql + " lpad(a.product,13,0) as product," ;
                    strStrsql = strStrsql + " case when b.master is null" ;
                    if (string.IsNullOrEmpty(tcFirmfilter))
                    {
                        // For pack rows without a master, the firm column is the current firm
                        // number, or the bound firm filter, padded to 9 characters, so 42 becomes
                        // 000000042.
                        strStrsql = strStrsql + " then  lpad(" + loLdcommon.gcFirmnumber + ",9,0) ";
                    }
                    else
                    {
                        strStrsql = strStrsql + " then  lpad(:firmfilter,9,0)";
                    }
                    strStrsql = strStrsql + " else b.master end as firm,";
                    // Start date, end date and the tnOnlymodified value are carried as constant
                    // columns in every branch, so all branches keep the same column list for the
                    // union.
                    strStrsql = strStrsql + " to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','DD-MM-YYYY') as startdate,";
                    strStrsql = strStrsql + " to_date('" + tdEnddate.ToString("dd-MM-yyyy") + "','DD-MM-YYYY') as enddate,";
                    strStrsql = strStrsql + " Coalesce('" + tnOnlymodified.ToString() + "','') as onlymodified,";
                    strStrsql = strStrsql + lcPacksource + " and b.master is null";

                    strStrsql = strStrsql + " union all";
                    // The form variant appends the trimmed form before padding, so product 123
                    // with form A becomes 000000000123A. lpad cuts anything longer than 13
                    // characters down to 13.
                    strStrsql = strStrsql + " select lpad(a.product||trim(b.form),13,0) as product,";
                    strStrsql = strStrsql + " case when b.master is null";
                    if (string.IsNullOrEmpty(tcFirmfilter))
                    {
                        strStrsql = strStrsql + " then  lpad(" + loLdcommon.gcFirmnumber + ",9,0) ";
                    }
                    else
                    {
                        strStrsql = strStrsql + " then  lpad(:firmfilter,9,0)";
                    }
                    strStrsql = strStrsql + " else b.master end as firm,";
                    strStrsql = strStrsql + " to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','DD-MM-YYYY') as startdate,";
                    strStrsql = strStrsql + " to_date('" + tdEnddate.ToString("dd-MM-yyyy") + "','DD-MM-YYYY') as enddate,";
                    strStrsql = strStrsql + " Coalesce('" + tnOnlymodified.ToString() + "','') as onlymodified,";
                    strStrsql = strStrsql + lcPacksource + " and b.master is null and b.form is not null";

                    strStrsql = strStrsql + " union all";
                    strStrsql = strStrsql + " select lpad(a.product||trim(b.innerpack),13,0) as product,";
                    strStrsql = strStrsql + " case when b.master is null";
                    if (string.IsNullOrEmpty(tcFirmfilter))
                    {
                        strStrsql = strStrsql + " then  lpad(" + loLdcommon.gcFirmnumber + ",9,0) ";
                    }
                    else
                    {
                        strStrsql = strStrsql + " then  lpad(:firmfilter,9,0)";
                    }
                    strStrsql = strStrsql + " else b.master end as firm,";
                    strStrsql = strStrsql + " to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','DD-MM-YYYY') as startdate,";
                    strStrsql = strStrsql + " to_date('" + tdEnddate.ToString("dd-MM-yyyy") + "','DD-MM-YYYY') as enddate,";
                    strStrsql = strStrsql + " Coalesce('" + tnOnlymodified.ToString() + "','') as onlymodified,";
                    strStrsql = strStrsql + lcPacksource + " and b.master is null and b.innerpack is not null";

                    strStrsql = strStrsql + " union all";
                    strStrsql = strStrsql + " select lpad(a.product||trim(b.unitpack),13,0) as product,";
                    strStrsql = strStrsql + " case when b.master is null";
                    if (string.IsNullOrEmpty(tcFirmfilter))
                    {
                        strStrsql = strStrsql + " then  lpad(" + loLdcommon.gcFirmnumber + ",9,0) ";
                    }
                    else
                    {
                        strStrsql = strStrsql + " then  lpad(:firmfilter,9,0)";
                    }
                    strStrsql = strStrsql + " else b.master end as firm,";
                    strStrsql = strStrsql + " to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','DD-MM-YYYY') as startdate,";
                    strStrsql = strStrsql + " to_date('" + tdEnddate.ToString("dd-MM-yyyy") + "','DD-MM-YYYY') as enddate,";
                    strStrsql = strStrsql + " Coalesce('" + tnOnlymodified.ToString() + "','') as onlymodified,";
                    strStrsql = strStrsql + lcPacksource + " and b.master is null and b.unitpack is not null";

                    strStrsql = strStrsql + " union all";
                    // Branches for pack rows with a master take b.master as the firm, since those
                    // rows never reach the padded-firm arm of the case.
                    strStrsql = strStrsql + " select lpad(a.product,13,0) as product,";
                    strStrsql = strStrsql + " case when b.master is null then lpad(";
                    if (string.IsNullOrEmpty(tcFirmfilter))
                    {
                        strStrsql = strStrsql + "" + loLdcommon.gcFirmnumber + ",9,0) ";
                    }
                    else
                    {
                        strStrsql = strStrsql + ":firmfilter,9,0)";
                    }
                    strStrsql = strStrsql + " else b.master end as firm, to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    strStrsql = strStrsql + " as startdate, to_date('" + tdEnddate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    strStrsql = strStrsql + " as enddate,";
                    strStrsql = strStrsql + " Coalesce('" + tnOnlymodified.ToString() + "','') as onlymodified,";
                    strStrsql = strStrsql + lcPacksource + " and b.master is not null";

                    strStrsql = strStrsql + " union all";
                    strStrsql = strStrsql + " select lpad(a.product||trim(b.form),13,0) as product,";
                    strStrsql = strStrsql + " case when b.master is null then lpad(";
                    if (string.IsNullOrEmpty(tcFirmfilter))
                    {
                        strStrsql = strStrsql + "" + loLdcommon.gcFirmnumber + ",9,0) ";
                    }
                    else
                    {
                        strStrsql = strStrsql + ":firmfilter,9,0)";
                    }
                    strStrsql = strStrsql + " else b.master end as firm, to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    strStrsql = strStrsql + " as startdate, to_date('" + tdEnddate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    strStrsql = strStrsql + " as enddate,";
                    strStrsql = strStrsql + " Coalesce('" + tnOnlymodified.ToString() + "','') as onlymodified,";
                    strStrsql = strStrsql + lcPacksource + " and b.master is not null and b.form is not null";

                    strStrsql = strStrsql + " union all";
                    strStrsql = strStrsql + " select lpad(a.product||trim(b.innerpack),13,0) as product,";
                    strStrsql = strStrsql + " case when b.master is null then lpad(";
                    if (string.IsNullOrEmpty(tcFirmfilter))
                    {
                        strStrsql = strStrsql + "" + loLdcommon.gcFirmnumber + ",9,0) ";
                    }
                    else
                    {
                        strStrsql = strStrsql + ":firmfilter,9,0)";
                    }
                    strStrsql = strStrsql + " else b.master end as firm, to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    strStrsql = strStrsql + " as startdate, to_date('" + tdEnddate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    strStrsql = strStrsql + " as enddate,";
                    strStrsql = strStrsql + " Coalesce('" + tnOnlymodified.ToString() + "','') as onlymodified,";
                    strStrsql = strStrsql + lcPacksource + " and b.master is not null and b.innerpack is not null";

                    strStrsql = strStrsql + " union all";
                    strStrsql = strStrsql + " select lpad(a.product||trim(b.unitpack),13,0) as product,";
                    strStrsql = strStrsql + " case when b.master is null then lpad(";
                    if (string.IsNullOrEmpty(tcFirmfilter))
                    {
                        strStrsql = strStrsql + "" + loLdcommon.gcFirmnumber + ",9,0) ";
                    }
                    else
                    {
                        strStrsql = strStrsql + ":firmfilter,9,0)";
                    }
                    strStrsql = strStrsql + " else b.master end as firm, to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    strStrsql = strStrsql + " as startdate, to_date('" + tdEnddate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    strStrsql = strStrsql + " as enddate,";
                    strStrsql = strStrsql + " Coalesce('" + tnOnlymodified.ToString() + "','') as onlymodified,";
                    strStrsql = strStrsql + lcPacksource + " and b.master is not null and b.unitpack is not null";

                    strStrsql = strStrsql + " union all";
                    // The last branch keys on the product's trimmed default string instead of its
                    // code, and only where that string is not blank.
                    strStrsql = strStrsql + " select lpad(trim(a.defstr),13,0) as product,";
                    strStrsql = strStrsql + " case when b.master is null then lpad(";
                    if (string.IsNullOrEmpty(tcFirmfilter))
                    {
                        strStrsql = strStrsql + "" + loLdcommon.gcFirmnumber + ",9,0) ";
                    }
                    else
                    {
                        strStrsql = strStrsql + ":firmfilter,9,0)";
                    }
                    strStrsql = strStrsql + " else b.master end as firm, to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    strStrsql = strStrsql + " as startdate, to_date('" + tdEnddate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    strStrsql = strStrsql + " as enddate,";
                    strStrsql = strStrsql + " Coalesce('" + tnOnlymodified.ToString() + "','') as onlymodified,";
                    strStrsql = strStrsql + lcPacksource + " and length(trim(a.defstr)) > 0";
                }
                else
                {
                    // A nonzero tnUserdefined takes a single distinct select in place of the
                    // union.
                    strStrsql = strStrsql + " (select distinct lpad(a.product,13,0) as product,";
                    strStrsql = strStrsql + " case when nvl(b.master,'') ='' then nvl(b.firm,'') else b.master end as firm,";
                    if (string.IsNullOrEmpty(tcFirmfilter))
                    {
                        strStrsql = strStrsql + "" + loLdcommon.gcFirmnumber + ",9,0) ";
                    }
                    else
                    {
                        strStrsql = strStrsql + ":firmfilter,9,0)";
                    }
                    strStrsql = strStrsql + " to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','DD-MM-YYYY') as startdate,";
                    strStrsql = strStrsql + " to_date('" + tdEnddate.ToString("dd-MM-yyyy") + "','DD-MM-YYYY') as enddate,";
                    strStrsql = strStrsql + " Coalesce('" + tnOnlymodified.ToString() + "','') as onlymodified,";
                    strStrsql = strStrsql + "select case when nvl(defstr,'')!='' then udfhmi_vc1(1," + tnUserdefined.ToString() + ")  || patindex('%[^ 0]%',trim(product))||trim(product) else udfhmi_vc1(1," + tnUserdefined.ToString();
                }

                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                // The outer filter keeps only rows whose keeper, the firm column of prodmaster,
                // equals the current firm. Both sides are padded to 9 characters, so 42 and
                // 000000042 compare equal.
                strStrsql = strStrsql + " ) a where lpad(a.keeper,9,0) = lpad(";
                strStrsql = strStrsql + "" + loLdcommon.gcFirmnumber + ",9,0) ";
                // With tnIgnoresuffix 1 a row is kept only if its code equals its own first eight
                // characters, so ABCDEFGH stays and ABCDEFGH01 is dropped. Any other value keeps
                // every row with a non-null code.
                strStrsql = strStrsql + " and a.code = decode(" + tnIgnoresuffix.ToString() + ",";
                strStrsql = strStrsql + " 1, substr(a.code,1,8), a.code)";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                if (tnUserdefined == 0)
                {
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                }
                else
                {
                    strStrsql = strStrsql + "" + tnUserdefined.ToString() + "";
                }
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                // Rows must also belong to the holder firm, the pack row's firm, which must match
                // gcFirmnumber or the bound filter once both are padded to 9.
                strStrsql = strStrsql + " and lpad(a.holder,9,0) = lpad(";
                if (tnOnlymodified == 1)
                {
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                }
                if (string.IsNullOrEmpty(tcFirmfilter))
                {
                    strStrsql = strStrsql + "" + loLdcommon.gcFirmnumber + ",9,0) ";
                }
                else
                {
                    strStrsql = strStrsql + ":firmfilter,9,0)";
                }
                strStrsql = strStrsql + "";
                if (tnProductwisefile == 1)
                {
                    strStrsql = strStrsql + "";
                }
                // Next come the remaining outer filters: active products only with
                // tnOnlyactiveclient 1, then the tnTimeselection window.
                if (tnOnlyactiveclient == 1)
                {
                    strStrsql = strStrsql + " and a.inactive = 0";
                }
                strStrsql = strStrsql + lcDatestring;
                // With tnEntireclient 0 the derived firm column must equal tcClientlike padded to
                // 9 characters. This is an exact match, not a prefix pattern, and the value is
                // bound by name below.
                if (tnEntireclient == 0)
                {
                    strStrsql = strStrsql + " and a.firm = lpad(";
                    strStrsql = strStrsql + ":clientlike,9,0) ";
                }
                // With tnIgnoreprovider 0, products whose type contains PROV in any letter case
                // are left out.
                if (tnIgnoreprovider == 0)
                {
                    strStrsql = strStrsql + " and upper(a.producttype) not like '%PROV%'";
                }
                // With tnOnlymodified 1, lmodified must be on or after tdStartdate, with no upper
                // bound. This applies alongside the tnTimeselection window, not instead of it.
                if (tnOnlymodified == 1)
                {
                    strStrsql = strStrsql + " and trunc(a.lmodified) >= to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                }
                strStrsql = strStrsql + "";
                strStrsql = strStrsql + "";
                // With tnProductwisefile 1 a second block is unioned at the outer level, giving
                // one row per product and pack row. Each row is keyed by the trimmed product, or
                // with tnIgnoresuffix set by its first eight characters, without 13-character
                // padding. Its firm is the pack row's firm padded to 9 when there is no master,
                // else the master.
                if (tnProductwisefile == 1)
                {
                    strStrsql = strStrsql + " union all select patindex('%[^ 0]%',trim(a.product)), a.product, a.producttype, a.firm from (select";
                    if (tnIgnoresuffix == 0)
                    {
                        strStrsql = strStrsql + " trim(a.product) as product,";
                    }
                    else
                    {
                        strStrsql = strStrsql + " substr(trim(a.product),1,8) as product,";
                    }
                    if (tnIgnoresuffix == 0)
                    {
                        strStrsql = strStrsql + "";
                    }
                    else
                    {
                        strStrsql = strStrsql + "";
                    }
                    strStrsql = strStrsql + " case when b.master is null then lpad(b.firm,9,0) else b.master end as firm," + lcPacksource;
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    if (tnUserdefined == 0)
                    {
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                    }
                    else
                    {
                        strStrsql = strStrsql + "" + tnUserdefined.ToString() + "";
                    }
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    // This block applies the holder, activity, date, client, provider and
                    // modification filters again but has no keeper or code-length test. It can
                    // therefore add products that the first block filtered out.
                    strStrsql = strStrsql + " ) a where lpad(a.holder,9,0) = lpad(";
                    if (tnIgnoresuffix == 1)
                    {
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                    }
                    if (tnOnlymodified == 1)
                    {
                        strStrsql = strStrsql + "";
                        strStrsql = strStrsql + "";
                    }
                    if (string.IsNullOrEmpty(tcFirmfilter))
                    {
                        strStrsql = strStrsql + "" + loLdcommon.gcFirmnumber + ",9,0) ";
                    }
                    else
                    {
                        strStrsql = strStrsql + ":firmfilter,9,0)";
                    }
                    strStrsql = strStrsql + "";
                    if (tnOnlyactiveclient == 1)
                    {
                        strStrsql = strStrsql + " and a.inactive = 0";
                    }
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + lcDatestring;
                    if (tnEntireclient == 0)
                    {
                        strStrsql = strStrsql + " and a.firm = lpad(";
                        strStrsql = strStrsql + ":clientlike,9,0) ";
                    }
                    if (tnIgnoreprovider == 0)
                    {
                        strStrsql = strStrsql + " and upper(a.producttype) not like '%PROV%'";
                    }
                    if (tnOnlymodified == 1)
                    {
                        strStrsql = strStrsql + " and trunc(a.lmodified) >= to_date('" + tdStartdate.ToString("dd-MM-yyyy") + "','dd-MM-yyyy')";
                    }
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                    strStrsql = strStrsql + "";
                }

                // The outer derived table is closed and the whole result sorted by firm, then
                // product, so file lines come grouped by firm.
                strStrsql = strStrsql + " )";
                strStrsql = strStrsql + "order by firm,product";

                loCommand = new OracleCommand(strStrsql, loLdcommon.gcConn);
                // BindByName lets the single firmfilter parameter serve every :firmfilter
                // placeholder. Without it, ODP.NET binds by position and expects one value per
                // occurrence.
                loCommand.BindByName = true;
                // Parameters are added under exactly the conditions that put their placeholders in
                // the SQL: firmfilter when a filter is given, with every '@NM.' removed from it,
                // and clientlike when tnEntireclient is 0.
                if (!string.IsNullOrEmpty(tcFirmfilter))
                {
                    loCommand.Parameters.Add("firmfilter", OracleDbType.Varchar2).Value = tcFirmfilter.Replace("@NM.", "");
                }
                if (tnEntireclient == 0)
                {
                    loCommand.Parameters.Add("clientlike", OracleDbType.Varchar2).Value = tcClientlike;
                }

                // The adapter is stored on loLdcommon.moDataadapter and disposed by the finally
                // block.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);

                loLdcommon.moDataadapter.Fill(loData);

                // The file opens with a stamp line in 24-hour time, followed by one line per row.
                loStreamwriter = new StreamWriter(lcExportfile);
                loStreamwriter.WriteLine("userimport_" + DateTime.Now.ToString("dd-MM-yyyy HH-mm-ss"));

                // Retrieve the number of records being written to file and its size for logging
                long lnRecords = loData.Rows.Count;
                long lnWritten = 0;

                for (int i = 0; i <= (loData.Rows.Count - 1); i++)
                {
                    // Each line is product, producttype and firm separated by commas. Product and
                    // type are trimmed; firm is written exactly as selected.
                    loStreamwriter.WriteLine(Convert.ToString(loData.Rows[i]["product"]).Trim() + "," + Convert.ToString(loData.Rows[i]["producttype"]).Trim() + "," + Convert.ToString(loData.Rows[i]["firm"]));
                    lnWritten += 1;

                }   
                // The writer is closed before the statistics call reads the file's length and
                // write time, so all buffered text is counted.
                if (loStreamwriter != null)
                {
                    loStreamwriter.Close();
                }

                // Log records
                loLdcommon.setUserImportFilesstat(DateTime.Now,
                                                                           "Productenabled",
                                                                           lcExportfile.Trim() + "," + tcVersionnumber.Trim(),
                                                                           "", "", 0,
                                                                           lnRecords,
                                                                           lnWritten,
                                                                           new FileInfo(lcExportfile).Length,
                                                                           File.GetLastWriteTime(lcExportfile),
                                                                           0, 0d);

                // The path is handed back only after the file is written and logged.
                tcProductfile = lcExportfile;

                // On success gcErrormessage holds the row count as status text rather than an
                // error.
                loLdcommon.gcErrormessage = "Countries- " + loData.Rows.Count.ToString();

                // The connection is closed here, then disposed and cleared in the finally block.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                if (loStreamwriter != null)
                {
                    loStreamwriter.Dispose();
                }
                loStreamwriter = null;
                strStrsql = null;

                return loData;

            }
            catch (Exception loEx)
            {
                int linenumber = 0;
                // A number is reported only when the whole stack trace ends with ':line' and
                // digits. The value taken is then the first ':line' in the trace, which belongs to
                // the innermost frame. Otherwise it stays 0.
                if (System.Text.RegularExpressions.Regex.IsMatch(loEx.StackTrace, @":line (\d+)$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(loEx.StackTrace, @":line (\d+)$").Index > 0)
                    {
                        linenumber = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(loEx.StackTrace, @":line ([0-9]+)").Groups[1].Value);
                    }
                }

                loLdcommon.gcErrormessage = "Error: " + loEx.Message + Environment.NewLine + "Method: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " Line Number: " + linenumber.ToString();
                // The log entry carries the SQL assembled so far, which may be partial.
                loLdcommon.WriteToErrorLog("", loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, strStrsql);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // A partly written file is released. The caller gets neither a table nor a path.
                if (loStreamwriter != null)
                {
                    loStreamwriter.Close();
                }
                if (loStreamwriter != null)
                {
                    loStreamwriter.Dispose();
                }
                loStreamwriter = null;
                tcProductfile = null;

                return null;
            }
            finally
            {
                // This block runs after every return inside the try block, including the directory
                // failure and the catch. The connection is disposed and gcConn set to null, so
                // loLdcommon needs a new open connection before the next export.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                if (loCommand != null)
                {
                    loCommand.Dispose();
                }
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;

            }
        }
    }
}
