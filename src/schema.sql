-- The tables of brilarix, in plain DDL that Oracle and SQLite both take.

-- ldclasslibrary: the files written, the setup parameters and the error log
create table userimportfilesstat (nid number(10), dimported date, cimporttype varchar2(50), cfilename varchar2(500), cremarks1 varchar2(200), cremarks2 varchar2(200), nstatus number(10), nselected number(12), nwritten number(12), nfilesize number(12), dlastwrite date, nflag number(10), nvalue number(14,2));
create table setupparameters (nmodule number(10), nsection number(10));
create table errorlog (dlogged date, cerrorcode varchar2(20), cstacktrace varchar2(4000), cmessage varchar2(4000), cfirmnumber varchar2(20), cuserid varchar2(20), csql varchar2(4000));

-- Bankmapping
create table msbankmaptrans (ntranid number(10), ilabel number(10), cfromfirm varchar2(20), ctofirm varchar2(20), cfromaccount varchar2(30), ctoaccount varchar2(30), cfilename varchar2(500), irowfilter number(10), nfirmid number(10), isrno number(10));
create table sbclt_det (cfirmcode varchar2(20), cclientcode varchar2(20), ccltname varchar2(100), cpannum varchar2(10), caadharnum varchar2(12), csrcsolid varchar2(20), cbenfacc varchar2(30), cscheme varchar2(20), cstatus varchar2(10), cdefaultclearingbank varchar2(50), cpayee_accno varchar2(30), cpayee_ifsc varchar2(11), cpayee_bankname varchar2(100), cpayee_branchname varchar2(100), caccmode varchar2(1), cbenf_benfid varchar2(30), cusercode varchar2(20), dcreated date, dmodified date, nmodified number(10), cmodified varchar2(1));
create table msfirminvestdetail (cfirmcode varchar2(20), cclientcode varchar2(20), cstatus varchar2(10), norder varchar2(10), cscheme varchar2(20), caccoutcode varchar2(20));

-- Clientexportenabled
create table bproduct (product_id varchar2(20), name varchar2(100), name1 varchar2(100), ntlldgrname varchar2(100), grff varchar2(100), crshrname varchar2(100), regname varchar2(100), phoneno varchar2(20), mobile_no varchar2(20), contact_person varchar2(100), lat_long varchar2(50), inactive number(1), delta_dd date, u_entdt date, stkratio number(10,2), gst_reg_type varchar2(20), udf1 varchar2(100), udf2 varchar2(100), udf3 varchar2(100), udf4 varchar2(100));
create table synonym (code varchar2(20), product_id varchar2(20), group_id number(10), gstin varchar2(15), cr_dr varchar2(2), cash_flag varchar2(1), code2 varchar2(20), cpr_code varchar2(20), elements varchar2(50), prod_categ varchar2(20), labelflag varchar2(1), disctype varchar2(10), discpattern varchar2(20), nsic_code varchar2(20), plsnotused varchar2(20), plsnotused2 varchar2(20), delta_dd date);
create table bgroup (id number(10), sodc_code varchar2(20), statecode varchar2(2));

-- Productenabled: the product master (firm: the firm that keeps it) and the firm's products with their packs
create table prodmaster (product varchar2(13), producttype varchar2(20), firm number(9), lmodified date, inactive number(1), defstr varchar2(13));
create table prodfirm (product varchar2(13), firm number(9), master varchar2(9), form varchar2(4), innerpack varchar2(4), unitpack varchar2(4));
