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
