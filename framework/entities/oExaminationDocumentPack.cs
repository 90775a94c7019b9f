/*
 * Holds one document pack row as a flat set of typed properties, one per column; no property
 * carries NotMapped, so the data helper treats every one of them as a column. Each name joins
 * three segments with underscores, and the column name must match the property name exactly. The
 * external and internal moderation blocks have the same layout. Criteria 1 to 11 each pair an int
 * Compliance with a string ProgressSave, and criterion 12 adds a SaveModeration text, a summary
 * with reason, general remarks and a completion date.
 */
using System;

namespace framework_business
{
    /// <summary>
    /// An examination document pack with its internal and external moderation: a published surface
    /// entity, stored in publ_ExaminationDocumentPack (one row per item, itemID = the surface item).
    /// The ...Compliance and ...ComplianceSummary columns hold oSurfaceLookup recIds.
    /// </summary>
    [Serializable]
    public class oExaminationDocumentPack
    {
        /// <summary>
        /// recId is this row's own id, separate from itemID, so code that finds the pack of a
        /// surface item must match on itemID, not recId.
        /// </summary>
        public int recId { get; set; }
        public int itemID { get; set; }
        public int surfaceId { get; set; }
        /// <summary>
        /// No initializer sets isActive, so a newly built pack starts inactive until the caller
        /// sets it.
        /// </summary>
        public bool isActive { get; set; }
        /// <summary>The ExaminationAuthoringandModeration item the pack belongs to.</summary>
        public int ParentSurfaceItemId { get; set; }
        public string DocumentPackInformation_DocumentPack { get; set; } = string.Empty;
        /// <summary>
        /// Revision is a plain int that starts at 0; nothing in this class increments it, so
        /// whoever saves a new revision must set it.
        /// </summary>
        public int DocumentPackInformation_Revision { get; set; }
        /// <summary>
        /// Both moderation statuses are stored as text, unlike the int Compliance columns, so they
        /// are compared as strings and not as lookup recIds.
        /// </summary>
        public string DocumentPackInformation_InternalModerationStatus { get; set; } = string.Empty;
        public string DocumentPackInformation_ExternalModerationStatus { get; set; } = string.Empty;
        /// <summary>
        /// Criteria 1 to 7 sit under the PARTA segment, 8 to 10 under PARTB and 11 under PARTC; the
        /// criterion number is part of the column name, so moving a criterion between parts renames
        /// its column.
        /// </summary>
        public int ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance { get; set; }
        /// <summary>
        /// ProgressSave holds the moderator's free text for the criterion beside its Compliance
        /// choice, and starts as an empty string rather than null.
        /// </summary>
        public string ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave { get; set; } = string.Empty;
        public int ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance { get; set; }
        public string ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave { get; set; } = string.Empty;
        public int ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance { get; set; }
        public string ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave { get; set; } = string.Empty;
        public int ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance { get; set; }
        public string ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave { get; set; } = string.Empty;
        public int ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance { get; set; }
        public string ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave { get; set; } = string.Empty;
        public int ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance { get; set; }
        public string ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave { get; set; } = string.Empty;
        public int ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance { get; set; }
        public string ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave { get; set; } = string.Empty;
        /// <summary>
        /// The Compliance value stays 0 until a choice is saved, which is not the recId of any
        /// chosen option, so 0 can be read as no answer yet.
        /// </summary>
        public int ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance { get; set; }
        public string ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave { get; set; } = string.Empty;
        public int ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance { get; set; }
        public string ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave { get; set; } = string.Empty;
        public int ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance { get; set; }
        public string ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave { get; set; } = string.Empty;
        public int ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance { get; set; }
        public string ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave { get; set; } = string.Empty;
        /// <summary>
        /// Criterion 12 has no Compliance int; its answer is kept as text in SaveModeration, and
        /// its judgement lives in the EM12ComplianceSummary column that follows.
        /// </summary>
        public string ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration { get; set; } = string.Empty;
        public int ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary { get; set; }
        /// <summary>
        /// The reason explains the summary choice in the column above; it starts empty and is not
        /// tied to that choice by this class.
        /// </summary>
        public string ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason { get; set; } = string.Empty;
        public string ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS { get; set; } = string.Empty;
        /// <summary>
        /// A DateTime left unset holds DateTime.MinValue, so that value means moderation is not yet
        /// complete, not a real date.
        /// </summary>
        public DateTime ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMDateModerationComplete { get; set; }
        /// <summary>
        /// The internal block mirrors the external one column for column with IM in place of EM, so
        /// when a criterion is added or renamed on one side the matching column on the other side
        /// should change with it.
        /// </summary>
        public int InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance { get; set; }
        public string InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave { get; set; } = string.Empty;
        public int InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance { get; set; }
        public string InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave { get; set; } = string.Empty;
        public int InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance { get; set; }
        public string InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave { get; set; } = string.Empty;
        public int InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance { get; set; }
        public string InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave { get; set; } = string.Empty;
        public int InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance { get; set; }
        public string InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave { get; set; } = string.Empty;
        public int InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance { get; set; }
        public string InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave { get; set; } = string.Empty;
        public int InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance { get; set; }
        public string InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave { get; set; } = string.Empty;
        public int InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance { get; set; }
        public string InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave { get; set; } = string.Empty;
        public int InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance { get; set; }
        public string InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave { get; set; } = string.Empty;
        public int InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance { get; set; }
        public string InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave { get; set; } = string.Empty;
        public int InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance { get; set; }
        public string InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave { get; set; } = string.Empty;
        public string InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration { get; set; } = string.Empty;
        /// <summary>
        /// As on the external side, criterion 12 carries an int summary plus reason and remarks
        /// text instead of a Compliance and ProgressSave pair.
        /// </summary>
        public int InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary { get; set; }
        public string InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason { get; set; } = string.Empty;
        public string InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS { get; set; } = string.Empty;
        /// <summary>
        /// Like its external counterpart, this date reads as DateTime.MinValue until internal
        /// moderation is completed and a date is saved.
        /// </summary>
        public DateTime InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMDateModerationComplete { get; set; }
    }
}
