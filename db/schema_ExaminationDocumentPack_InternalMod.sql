-- The published rows of the ExaminationDocumentPack_InternalMod surface (pal_surface recId 6), as the
-- framework reads a published surface's data (publ_<surface name>: the grid a closed form returns to).
-- The form keeps the packs it moderates in the pack's table, publ_ExaminationDocumentPack
-- (db/schema_ExaminationDocumentPack.sql, loaded before this file), by its own items (surfaceId 6), so
-- this is a view of those rows, with the pack's columns (the grid shows them as the pack's grid does).
CREATE VIEW publ_ExaminationDocumentPack_InternalMod AS
SELECT *
  FROM publ_ExaminationDocumentPack
 WHERE surfaceId = 6;
