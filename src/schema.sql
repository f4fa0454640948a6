-- The local store of GalveVan, created in the DataDir folder at first start.
CREATE TABLE IF NOT EXISTS item (
  loc_id INTEGER PRIMARY KEY AUTOINCREMENT,
  catelogtype INTEGER NOT NULL DEFAULT 0,   -- CateLogType of the item
  loc_prev_type INTEGER NOT NULL DEFAULT 0, -- the kind it had before it went to the recycle bin
  item_status INTEGER NOT NULL DEFAULT 0,   -- 1 = template (ItemStatus.Draft)
  iid TEXT NOT NULL DEFAULT '0',            -- the marketplace's id, '0' while not uploaded
  icid TEXT NOT NULL DEFAULT '',
  scid TEXT NOT NULL DEFAULT '',
  item_rootid TEXT NOT NULL DEFAULT '',
  item_name TEXT NOT NULL DEFAULT '',
  item_price INTEGER NOT NULL DEFAULT 0,    -- in cents
  item_quality INTEGER NOT NULL DEFAULT 0,
  item_has_invoice INTEGER NOT NULL DEFAULT 0,
  item_has_warranty INTEGER NOT NULL DEFAULT 0,
  loc_is_recommand INTEGER NOT NULL DEFAULT 0,
  Loc_edit INTEGER NOT NULL DEFAULT 0,
  xb INTEGER NOT NULL DEFAULT 0,
  item_period INTEGER NOT NULL DEFAULT 7,
  item_count INTEGER NOT NULL DEFAULT 1,
  item_buy_count INTEGER NOT NULL DEFAULT 0,
  item_province TEXT NOT NULL DEFAULT '',
  item_city TEXT NOT NULL DEFAULT '',
  item_desc TEXT NOT NULL DEFAULT '',
  vt_item_shipping_cost TEXT NOT NULL DEFAULT '', -- "平邮,快递,EMS" fees in yuan; empty = the seller pays
  item_picture TEXT NOT NULL DEFAULT '',
  Loc_lasttime TEXT NOT NULL DEFAULT ''
);
-- Membership of items in local (type 1), template (2) and shop (3) categories.
CREATE TABLE IF NOT EXISTS item_cat (loc_id INTEGER NOT NULL, lcid INTEGER NOT NULL, type INTEGER NOT NULL,
  PRIMARY KEY (loc_id, lcid));
CREATE TABLE IF NOT EXISTS category (lcid INTEGER PRIMARY KEY AUTOINCREMENT, parent INTEGER NOT NULL DEFAULT 0,
  name TEXT NOT NULL, type INTEGER NOT NULL, remote_id TEXT NOT NULL DEFAULT '');
-- The marketplace's item categories.
CREATE TABLE IF NOT EXISTS item_class (icid TEXT PRIMARY KEY, parent TEXT NOT NULL DEFAULT '0',
  name TEXT NOT NULL, xb_option INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS shipping_template (scid TEXT PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS user_info (key TEXT PRIMARY KEY, value TEXT);
-- Undo/redo: the rows of the items of the last change, before (step 0) and after (step 1) it.
CREATE TABLE IF NOT EXISTS action_item AS SELECT 0 AS step, * FROM item WHERE 0;
CREATE TABLE IF NOT EXISTS action_cat (step INTEGER, loc_id INTEGER, lcid INTEGER, type INTEGER);
CREATE TABLE IF NOT EXISTS action_id (loc_id INTEGER);
CREATE TABLE IF NOT EXISTS action_state (state INTEGER); -- 1: undo possible, 0: redo possible
