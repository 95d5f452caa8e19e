-- The main database of the SQL Server stand-in (sqlserver.py): tables, seed rows and procedures.
-- A procedure is "create procedure name @a, @b as <SQLite statements separated by ;>" ended by a line "go".

create table picking_sales_item_discrepancy_status (psids_id int primary key, psids_name nvarchar(50), psids_allow_batch_qty bit, psids_allow_batch_selection bit, psids_active bit);
insert into picking_sales_item_discrepancy_status values
    (1, 'Picked', 0, 0, 1),
    (2, 'Short Supply', 1, 0, 1),
    (3, 'Batch Changed', 1, 1, 1),
    (4, 'Damaged', 0, 0, 0);

create table configuration (conf_company_id int, conf_role_id int, conf_name nvarchar(50), conf_value nvarchar(50));
insert into configuration values
    (0, 1, 'TrayAssInputNumOnly', '1'),
    (0, 1, 'BillDistributionStartFrm', '0'),
    (0, 1, 'CheckerDisableQty', '1'),
    (0, 2, 'TrayAssInputNumOnly', '0'),
    (1, 1, 'CheckerDisableQty', '0'),
    (0, 1, 'PrintOnSave', '1');
go

-- Item picking: devices, menu, filters, sales bills, stock, racks, picking, printers.
create table mobile_tablet_register (mtr_id nvarchar(20), mtr_name nvarchar(50), mtr_app_id nvarchar(10), mtr_companyid int, mtr_rackids nvarchar(200), mtr_login_user_id int, mtr_show_login bit, mtr_printer_system_name nvarchar(50));
insert into mobile_tablet_register values
    ('TAB01', 'Picker Tablet 1', 'SIP', 1, '11,12', 0, 1, 'PRN-A'),
    ('TAB02', 'Picker Tablet 2', 'SIP', 1, '', 0, 0, ''),
    ('TAB03', 'Picker Tablet 3', 'SIP', 1, '13', 0, 0, ''),
    ('TAB04', 'Picker Tablet 4', 'SIP', 1, '', 0, 0, ''),
    ('POS01', 'Counter', 'POS', 1, '11', 0, 0, '');

create table bill_distribution_menu (bdm_id int, bdm_app_id nvarchar(10), bdm_processorder int, bdm_execute_usp_name nvarchar(200), bdm_desc nvarchar(50), bdm_allow_edit nvarchar(1), bdm_active int, bdm_web_icon_script nvarchar(50), bdm_web_url nvarchar(200));
insert into bill_distribution_menu values
    (11, 'SIP', 1, 'usp_picking_bill_list #QS_deviceid,#QS_isascending', 'Bills For Picking', 'Y', 1, 'fa-list', 'ItemPicking/itempicking.aspx?userid=@userid&screenid=11&deviceid=@mtr_id'),
    (12, 'SIP', 2, 'usp_picking_tray_list #QS_deviceid', 'Trays In Picking', 'Y', 1, 'fa-inbox', 'ItemPicking/traylist.aspx?userid=@userid&screenid=12&deviceid=@mtr_id'),
    (90002, 'SIP', 3, 'usp_picking_rack_report', 'Rack List', 'N', 1, 'fa-th', 'ItemPicking/racklist.aspx?userid=@userid&screenid=90002&deviceid=@mtr_id'),
    (90003, 'SIP', 4, 'usp_picking_rack_report', 'Rack Device Report', 'N', 1, 'fa-tablet', 'ItemPicking/rackreport.aspx?userid=@userid&screenid=90003&deviceid=@mtr_id'),
    (90004, 'SIP', 5, 'usp_picking_device_list', 'Printer Settings', 'Y', 1, 'fa-print', 'ItemPicking/printer.aspx?userid=@userid&screenid=90004&deviceid=@mtr_id'),
    (13, 'SIP', 6, 'usp_picking_bill_list #QS_deviceid,#QS_isascending', 'Checker', 'Y', 0, 'fa-check', 'ItemPicking/checker.aspx?userid=@userid&deviceid=@mtr_id'),
    (21, 'POS', 1, 'usp_picking_bill_list #QS_deviceid,#QS_isascending', 'Counter Bills', 'N', 1, 'fa-list', 'Counter/bills.aspx?deviceid=@mtr_id');

create table picking_device_screen_filter_setting (pdsfs_id int, pdsfs_bdm_id int, pdsfs_name nvarchar(50), pdsfs_usp_name nvarchar(100), pdsfs_dest_search_field_name nvarchar(50), pdsfs_active bit);
insert into picking_device_screen_filter_setting values
    (1, 11, 'Sales Rep', 'usp_picking_filter_rep @mtr_id', 'sh_rep_id', 1),
    (2, 11, 'Delivery Mode', 'usp_picking_filter_deliverymode @mtr_id', 'sh_deliverymode_id', 1),
    (3, 11, 'Customer', 'usp_picking_filter_customer @mtr_id', 'sh_custcode', 0);

create table Customer_Master (Cus_Code int, Cus_Name nvarchar(100), cus_address nvarchar(200), cus_mobile nvarchar(20), cus_companyid int);
insert into Customer_Master values
    (1, 'Anand Kumar', '12 Gandhi Road, Chennai', '9840000001', 1),
    (2, 'Bala Stores', '', '9840000002', 1),
    (3, 'Chitra M', '45 Second Cross Street, Anna Nagar West Extension, Madurai', '9840000003', 1),
    (4, 'Devi Pharma', 'Coimbatore', '9840000004', 2);

create table rep_master (rep_id int, rep_name nvarchar(50));
insert into rep_master values (1, 'Ravi'), (2, 'Suresh');

create table delivery_mode (dm_id int, dm_name nvarchar(20));
insert into delivery_mode values (1, 'Delivery'), (2, 'Counter');

create table sales_header (sh_seqno int, sh_companyid int, sh_tranyear nvarchar(10), sh_billno int, sh_billdate datetime, sh_custcode int, sh_deliverymode_id int, sh_rep_id int, sh_billamount decimal(18,2));
insert into sales_header values
    (1, 1, '2024_2025', 1001, '2024-06-01 10:15:00', 1, 1, 1, 450.50),
    (2, 1, '2024_2025', 1002, '2024-06-02 11:00:00', 2, 2, 2, 120.00),
    (3, 1, '2024_2025', 1003, '2024-06-03 09:30:00', 1, 1, 2, 300.00),
    (4, 1, '2024_2025', 1004, '2024-06-05 16:45:00', 3, 2, 1, 75.25),
    (5, 2, '2024_2025', 1001, '2024-06-02 12:00:00', 4, 1, 1, 999.00);

create table sales_detail (sd_seqno int, sd_companyid int, sd_tranyear nvarchar(10), sd_sno int, sd_product_code int, sd_batchid int, sd_totalqty decimal(18,2));
insert into sales_detail values
    (1, 1, '2024_2025', 1, 101, 1, 10), (1, 1, '2024_2025', 2, 102, 2, 5),
    (2, 1, '2024_2025', 1, 103, 3, 1),
    (3, 1, '2024_2025', 1, 101, 4, 20), (3, 1, '2024_2025', 2, 103, 3, 2),
    (4, 1, '2024_2025', 1, 102, 2, 3),
    (5, 2, '2024_2025', 1, 101, 1, 4);

create table product_master (prod_code int, prod_name nvarchar(100), prod_pack nvarchar(20), prod_mfrcode int, prod_catcode int, prod_hsncode int, prod_drugid nvarchar(50), prod_rack_id int);
insert into product_master values
    (101, 'Paracetamol 500mg', '10s', 1, 1, 3004, '1', 11),
    (102, 'Amoxicillin 250mg', '10s', 2, 1, 3004, '2', 12),
    (103, 'Cough Syrup 100ml', '1', 1, 2, 3004, '', 13);

create table godown_master (godown_id int, godown_name nvarchar(50));
insert into godown_master values (1, 'Main Godown'), (2, 'Cold Room');

create table batch_master (bat_id int, bat_product_code int, bat_batchno nvarchar(20), bat_expiry datetime, bat_mrp decimal(18,2), bat_qty decimal(18,2), bat_godown_id int);
insert into batch_master values
    (1, 101, 'PCM24A', '2026-03-31', 25.50, 200, 1),
    (2, 102, 'AMX24B', '2025-12-31', 60.00, 50, 1),
    (3, 103, 'CS24C', '2026-01-31', 95.75, 12, 2),
    (4, 101, 'PCM24B', '2027-01-31', 26.00, 0, 2);

create table rack_master (rack_id int, rack_name nvarchar(20), rack_parentrackid int, rack_order int);
insert into rack_master values (11, 'A1', 0, 1), (12, 'A2', 0, 2), (13, 'B1', 0, 3), (21, 'A1-Top', 11, 1);

create table sales_item_picking_header (siph_sh_seqno int, siph_sh_companyid int, siph_sh_tranyear nvarchar(10), siph_barcode nvarchar(50), siph_mtr_id nvarchar(20), siph_user_id int);
insert into sales_item_picking_header values (3, 1, '2024_2025', 'T-100', 'TAB01', 5);

create table sales_item_picking_detail (sipd_sh_seqno int, sipd_sh_companyid int, sipd_sh_tranyear nvarchar(10), sipd_sd_sno int, sipd_psids_id int, sipd_modified_qty decimal(18,2));
insert into sales_item_picking_detail values (3, 1, '2024_2025', 1, 1, 20), (3, 1, '2024_2025', 2, 2, 1);

create table preprint_printer_mapping (ppm_system_name nvarchar(50), ppm_active bit);
insert into preprint_printer_mapping values ('PRN-A', 1), ('PRN-B', 1), ('PRN-OLD', 0);
go

create procedure usp_sales_item_picking_menu @deviceid as
select m.* from bill_distribution_menu m inner join mobile_tablet_register r on r.mtr_app_id = m.bdm_app_id
where r.mtr_id = @deviceid and m.bdm_active = 1 order by m.bdm_processorder
go

create procedure usp_picking_bill_list @deviceid, @isascending as
select sh.sh_billno, sh.sh_billdate, (select count(*) from sales_detail sd where sd.sd_seqno = sh.sh_seqno and sd.sd_companyid = sh.sh_companyid and sd.sd_tranyear = sh.sh_tranyear) itemcount,
    cm.Cus_Name cus_name, cm.cus_address, sh.sh_companyid, sh.sh_seqno, sh.sh_tranyear, dm.dm_name sh_deliverymode, sh.sh_deliverymode_id, rp.rep_name, sh.sh_rep_id, sh.sh_custcode
from sales_header sh
inner join Customer_Master cm on cm.Cus_Code = sh.sh_custcode
inner join delivery_mode dm on dm.dm_id = sh.sh_deliverymode_id
inner join rep_master rp on rp.rep_id = sh.sh_rep_id
where sh.sh_companyid = (select mtr_companyid from mobile_tablet_register where mtr_id = @deviceid)
    and not exists (select 1 from sales_item_picking_header h where h.siph_sh_seqno = sh.sh_seqno and h.siph_sh_companyid = sh.sh_companyid and h.siph_sh_tranyear = sh.sh_tranyear)
order by case when cast(@isascending as int) = 1 then sh.sh_billno else -sh.sh_billno end
go

create procedure usp_picking_filter_rep @mtr_id as
select distinct rp.rep_id id, rp.rep_name idvalue from rep_master rp inner join sales_header sh on sh.sh_rep_id = rp.rep_id
where sh.sh_companyid = (select mtr_companyid from mobile_tablet_register where mtr_id = @mtr_id) order by rp.rep_name
go

create procedure usp_picking_filter_deliverymode @mtr_id as
select dm_id id, dm_name idvalue from delivery_mode order by dm_name
go

create procedure usp_picking_filter_customer @mtr_id as
select Cus_Code id, Cus_Name idvalue from Customer_Master where cus_companyid = (select mtr_companyid from mobile_tablet_register where mtr_id = @mtr_id)
go

create procedure usp_picking_tray_list @deviceid as
select h.siph_sh_companyid, h.siph_sh_tranyear, h.siph_barcode, h.siph_sh_seqno, sh.sh_billno siph_sh_billserial_billno,
    (select count(*) from sales_detail sd where sd.sd_seqno = sh.sh_seqno and sd.sd_companyid = sh.sh_companyid and sd.sd_tranyear = sh.sh_tranyear) siph_itemcount,
    dm.dm_name siph_sh_deliverymode,
    (select count(*) from sales_item_picking_detail d where d.sipd_sh_seqno = h.siph_sh_seqno and d.sipd_sh_companyid = h.siph_sh_companyid and d.sipd_sh_tranyear = h.siph_sh_tranyear and d.sipd_psids_id > 1) siph_discrepancy_count,
    rp.rep_name
from sales_item_picking_header h
inner join sales_header sh on sh.sh_seqno = h.siph_sh_seqno and sh.sh_companyid = h.siph_sh_companyid and sh.sh_tranyear = h.siph_sh_tranyear
inner join delivery_mode dm on dm.dm_id = sh.sh_deliverymode_id
inner join rep_master rp on rp.rep_id = sh.sh_rep_id
where h.siph_sh_companyid = (select mtr_companyid from mobile_tablet_register where mtr_id = @deviceid)
order by sh.sh_billno
go

create procedure usp_picking_sales_item_list @deviceid, @seqno, @companyid, @tranyear, @screenid as
select sd.sd_companyid, sd.sd_tranyear, sd.sd_seqno, bm.bat_batchno sd_bat_batchno, bm.bat_expiry sd_bat_expiry, bm.bat_mrp sd_bat_mrp, sd.sd_batchid,
    sd.sd_product_code, sd.sd_totalqty, pm.prod_name sd_product_name, rm.rack_name sd_rack_name, rm.rack_id sd_rack_id, sd.sd_sno,
    d.sipd_psids_id psids_id, st.psids_name, coalesce(d.sipd_modified_qty, 0) sipd_modified_qty, bm.bat_qty sd_bat_totalstock
from sales_detail sd
inner join product_master pm on pm.prod_code = sd.sd_product_code
inner join batch_master bm on bm.bat_id = sd.sd_batchid
left join rack_master rm on rm.rack_id = pm.prod_rack_id
left join sales_item_picking_detail d on d.sipd_sh_seqno = sd.sd_seqno and d.sipd_sh_companyid = sd.sd_companyid and d.sipd_sh_tranyear = sd.sd_tranyear and d.sipd_sd_sno = sd.sd_sno
left join picking_sales_item_discrepancy_status st on st.psids_id = d.sipd_psids_id
where sd.sd_seqno = @seqno and sd.sd_companyid = @companyid and sd.sd_tranyear = @tranyear
order by sd.sd_sno
go

create procedure usp_refresh_sales_item_picking_detail @seqno, @companyid, @tranyear as
delete from sales_item_picking_detail where sipd_sh_seqno = @seqno and sipd_sh_companyid = @companyid and sipd_sh_tranyear = @tranyear;
insert into sales_item_picking_detail (sipd_sh_seqno, sipd_sh_companyid, sipd_sh_tranyear, sipd_sd_sno, sipd_psids_id, sipd_modified_qty)
select sd_seqno, sd_companyid, sd_tranyear, sd_sno, 1, sd_totalqty from sales_detail where sd_seqno = @seqno and sd_companyid = @companyid and sd_tranyear = @tranyear
go

create procedure usp_picking_stock_list @deviceid as
select pm.prod_name, bm.bat_qty, bm.bat_expiry, bm.bat_mrp, bm.bat_batchno, rm.rack_name, gm.godown_name
from batch_master bm
inner join product_master pm on pm.prod_code = bm.bat_product_code
inner join rack_master rm on rm.rack_id = pm.prod_rack_id
inner join godown_master gm on gm.godown_id = bm.bat_godown_id
where bm.bat_qty > 0 and ',' || (select mtr_rackids from mobile_tablet_register where mtr_id = @deviceid) || ',' like '%,' || rm.rack_id || ',%'
order by pm.prod_name, bm.bat_expiry
go

create procedure usp_picking_rack_report as
select rm.rack_id, rm.rack_name, rm.rack_order, rm.rack_parentrackid,
    case when exists (select 1 from mobile_tablet_register r where ',' || r.mtr_rackids || ',' like '%,' || rm.rack_id || ',%') then 'Yes' else 'No' end device_mapped,
    (select count(*) from product_master pm where pm.prod_rack_id = rm.rack_id) prod_mapped,
    coalesce((select group_concat(r.mtr_id) from mobile_tablet_register r where r.mtr_app_id = 'SIP' and ',' || r.mtr_rackids || ',' like '%,' || rm.rack_id || ',%'), '') mtr_id
from rack_master rm order by rm.rack_parentrackid, rm.rack_order
go

create procedure usp_picking_device_list as
select mtr_id, mtr_name, mtr_printer_system_name from mobile_tablet_register where mtr_app_id = 'SIP' order by mtr_id
go

create procedure usp_get_preprint_mapped_system_name as
select ppm_system_name systemname from preprint_printer_mapping where ppm_active = 1 order by ppm_system_name
go

-- Prescriptions: bills of the two companies by bill number or by bill date.
create table company_master (cmp_id int, cmp_name nvarchar(100));
insert into company_master values (1, 'Calleria Pharmacy'), (2, 'Calleria Pharmacy Branch');
go

create procedure usp_prescription_billno_list @billno, @fromdate, @todate as
select cmp.cmp_name companyname, sh.sh_tranyear sh_Tranyear, sh.sh_billno || '_' || sh.sh_companyid || '_' || sh.sh_tranyear foldername,
    cm.Cus_Name cus_name, cm.cus_mobile, sh.sh_billamount, cast(sh.sh_billno as text) billnumber, sh.sh_billdate
from sales_header sh
inner join Customer_Master cm on cm.Cus_Code = sh.sh_custcode
inner join company_master cmp on cmp.cmp_id = sh.sh_companyid
where (@billno <> '' and cast(sh.sh_billno as text) like '%' || @billno || '%')
    or (@billno = '' and date(sh.sh_billdate) between @fromdate and @todate)
order by sh.sh_billdate, sh.sh_companyid
go

-- Product download: the installation's vertical, master tables and what the import writes.
create table registration_master (rm_vertical_id int);
insert into registration_master values (2);

create table manufacturer_master (mfr_code int, mfr_name nvarchar(100), mfr_short_name nvarchar(20), mfr_companyid int);
insert into manufacturer_master values (10, 'Sun Pharma', 'SUN', 1), (11, 'Cipla "Ltd"', 'CIP', 1), (12, 'Dabur\India', 'DAB', 2), (13, 'Himalaya', 'HIM', 3), (null, 'Zandu', 'ZAN', 3);

create table category_master (cat_code int, cat_name nvarchar(100));
insert into category_master values (1, 'Tablets'), (2, 'Syrups');

create table drug_master (drug_id int, drug_name nvarchar(100), drug_scheduletype int);
insert into drug_master values (1, 'Paracetamol', 0);

create table hsn_master (hsn_id int, hsn_code nvarchar(20), hsn_desc nvarchar(100), hsn_taxrate decimal(18,2));
go

create procedure usp_Web_DefaProdImpTool_master_table_lov @lovid, @cmpid as
select mfr_code code, mfr_name name, mfr_short_name shortname from manufacturer_master where @lovid = 'MFR' and mfr_companyid = @cmpid
union all
select cat_code, cat_name, '' from category_master where @lovid = 'CAT'
go

-- Lists of values: each list's query with the placeholders the code replaces.
create table lov_master (lov_id nvarchar(30), lov_query nvarchar(500), lov_orderby nvarchar(100), lov_groupby nvarchar(100));
insert into lov_master values
    ('CUSTOMER', 'Cus_Code code, Cus_Name name, cus_mobile mobile from Customer_Master where cus_companyid = <<companyid>> <<defaultcondition>>', 'Cus_Name', ''),
    ('CUSTOMERCOUNT', 'cus_companyid company, count(*) customers from Customer_Master where cus_companyid = <<COMPANYCODE>> <<defaultcondition>>', '', ' group by cus_companyid'),
    ('BATCH', 'bat_batchno batchno, bat_qty qty from batch_master where bat_product_code = <<PRODUCTCODE>> <<defaultcondition>>', 'bat_expiry', '');
insert into Customer_Master values (5, 'Arun Traders', 'Erode', '9840000005', 2);
go

create procedure getlovquery @lovid, @param as
select lov_query Query, lov_orderby Orderby, lov_groupby GroupByClm from lov_master where lov_id = @lovid
go
