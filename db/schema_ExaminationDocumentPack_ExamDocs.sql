-- The published rows of the ExaminationDocumentPack_ExamDocs surface (pal_surface recId 4), as the
-- framework reads a published surface's data (publ_<surface name>: the pack form's child grid of
-- this surface, the grid a closed form goes back to). The form writes the pack itself into
-- publ_ExaminationDocumentPack and keeps the pack's documents as items of surface 3038 (field 42 the
-- document's name, field 45 ParentSurfaceItemId the pack's item), so this is a view of the packs,
-- each with the names of its documents.
CREATE VIEW publ_ExaminationDocumentPack_ExamDocs AS
SELECT p.*,
       (SELECT string_agg(n.surfaceFieldValueChar, ', ' ORDER BY n.surfaceItemId)
          FROM pal_surfaceFieldData n
          JOIN pal_surfaceFieldData k ON k.surfaceItemId = n.surfaceItemId AND k.surfaceFieldID = 45
          JOIN pal_surfaceItem i ON i.recId = n.surfaceItemId AND NOT coalesce(i.isDeleted, false)
         WHERE n.surfaceFieldID = 42 AND k.surfaceFieldValueNum = p.itemID) AS ExaminationDocuments_ExaminationDocumentDetails_DocumentName
  FROM publ_ExaminationDocumentPack p;
