using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using exam_business;
using framework_library;

namespace framework_business
{
    /// <summary>
    /// The examination work flow shared by the subject (ExaminationAuthoringandModeration) form and
    /// the document pack's moderation forms: a user's role on a subject, the collaboration log
    /// notes, the status e-mail, and the compliance ratings of a pack's internal or external
    /// moderation (criteria 1 to 11 and the overall summary, each a pal_surfaceLookup recId).
    /// </summary>
    public static class examHandler
    {
        #region Roles and log

        /// <summary>
        /// The user's role (examNums.SubjectResourceRole) on the subject item: the subject's
        /// publ_ExaminationAuthoringandModeration row names its reviewer, examiner, assessment
        /// specialist and moderators by user recId. 0 when the user has no role there.
        /// </summary>
        public static int GetSubjectResourceRole(int subjectItemId, oUser user)
        {
            if (user == null || user.recId == 0) return 0;
            string userId = user.recId.ToString();
            foreach (oExaminationAuthoringandModeration subject in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemID", subjectItemId.ToString(), "", "publ_", false))
            {
                if (subject.SubjectOverview_SubjectResources_Reviewer == userId) return (int)examNums.SubjectResourceRole.Reviewer;
                if (subject.SubjectOverview_SubjectResources_Examiner == userId) return (int)examNums.SubjectResourceRole.Examiner;
                if (subject.SubjectOverview_SubjectResources_AssessmentSpecialist == userId) return (int)examNums.SubjectResourceRole.AssessmentSpecialist;
                if (subject.SubjectOverview_SubjectResources_InternalModerator == userId) return (int)examNums.SubjectResourceRole.InternalModerator;
                if (subject.SubjectOverview_SubjectResources_ExternalModerator == userId) return (int)examNums.SubjectResourceRole.ExternalModerator;
                break;
            }
            return 0;
        }

        /// <summary>
        /// The HTML caption of a collaboration log note: the message, one "name value" line per
        /// collabLines entry, then the message block and the extra text.
        /// </summary>
        public static string ReturnCollaborationDetail(oCollabDetailParcel parcel)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<p><strong>").Append(HttpUtility.HtmlEncode(parcel.collabMsg)).Append("</strong></p>");
            if (parcel.collabLines.Count > 0)
            {
                html.Append("<p>");
                foreach (KeyValuePair<string, string> line in parcel.collabLines)
                    html.Append("<strong>").Append(HttpUtility.HtmlEncode(line.Key)).Append("</strong> ").Append(HttpUtility.HtmlEncode(line.Value)).Append("<br>");
                html.Append("</p>");
            }
            if (!string.IsNullOrEmpty(parcel.collabMsgBlock)) html.Append(parcel.collabMsgBlock);
            if (!string.IsNullOrEmpty(parcel.collabMsgExtra)) html.Append("<p>").Append(parcel.collabMsgExtra).Append("</p>");
            return html.ToString();
        }

        /// <summary>
        /// Saves the log note (pal_note) on the subject: the note belongs to the subject's item
        /// when it names no entity, and to the signed-in user when it names no one. True when saved.
        /// </summary>
        public static bool SaveCollaborationLog(oExaminationAuthoringandModeration subject, oNote log)
        {
            if (log.entityId == 0) log.entityId = subject.itemID;
            if (log.userIdSaved == 0) log.userIdSaved = handler.ReturnUser().recId;
            if (log.dateSaved == DateTime.MinValue) log.dateSaved = DateTime.Now;
            log.recId = xData.SaveTyped("recId", typeof(oNote), log, "pal_", false);
            return log.recId > 0;
        }

        /// <summary>
        /// E-mails the subject's new status to its assigned people (reviewer, examiner, assessment
        /// specialist, internal and external moderator) who have an e-mail address, from the
        /// "from" app setting; the status is named by its lookup's display (else by its
        /// examNums.SubjectStatus name). Nothing is sent when none has an address.
        /// </summary>
        public static bool EmailExamStatus(oExaminationAuthoringandModeration subject, oUser changedBy)
        {
            List<string> addresses = new List<string>();
            foreach (string resource in new[] { subject.SubjectOverview_SubjectResources_Reviewer, subject.SubjectOverview_SubjectResources_Examiner, subject.SubjectOverview_SubjectResources_AssessmentSpecialist, subject.SubjectOverview_SubjectResources_InternalModerator, subject.SubjectOverview_SubjectResources_ExternalModerator })
            {
                int userId;
                if (!int.TryParse(resource, out userId) || userId == 0) continue;
                foreach (oUser user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", userId.ToString(), "", "pal_", false))
                    if (!string.IsNullOrWhiteSpace(user.email) && !addresses.Contains(user.email)) addresses.Add(user.email);
            }
            if (addresses.Count == 0) return false;

            string status = LookupDisplay(subject.SubjectOverview_SubjectInformation_Status);
            if (status.Length == 0 && Enum.IsDefined(typeof(examNums.SubjectStatus), subject.SubjectOverview_SubjectInformation_Status))
                status = Enum.GetName(typeof(examNums.SubjectStatus), subject.SubjectOverview_SubjectInformation_Status).Replace('_', ' ');

            oEmail email = new oEmail();
            email.fromAddress = ConfigurationManager.AppSettings["from"];
            email.toAddress = string.Join(",", addresses);
            email.Body = "<p>The status of <strong>" + HttpUtility.HtmlEncode(subject.SubjectOverview_SubjectInformation_SubjectName) + "</strong> ("
                + HttpUtility.HtmlEncode(subject.SubjectOverview_SubjectInformation_SubjectCode) + ") is now <strong>"
                + HttpUtility.HtmlEncode(status) + "</strong>.</p>"
                + "<p>Changed by " + HttpUtility.HtmlEncode((changedBy.name + " " + changedBy.surname).Trim()) + " on " + utils.fixDate(DateTime.Now) + ".</p>";
            return communication.SendAnEmail(email);
        }

        #endregion

        #region Compliance

        /// <summary>
        /// The rows of a compliance-feedback child surface of the pack item, from the published
        /// typed table or the field data, as the surface is published or not.
        /// </summary>
        public static DataTable GetCriterionData(int surfaceId, int packItemId)
        {
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
            {
                if (surface.isPublished) return xData.GetChildPublishedSurfaceData(surfaceId, packItemId, handler.ReturnUser().recId, 0, "", false);
                break;
            }
            return xData.GetChildSurfaceQueryData(surfaceId, packItemId, 0, false);
        }

        /// <summary>
        /// The text class of an overall compliance rating, from its lookup's display: "text-danger"
        /// for a rating that says not/non compliant, "text-warning" for a partial or limited one,
        /// "text-success" for the others; "text-muted" when there is no such lookup.
        /// </summary>
        public static string ReturnOverallComplianceClass(int lookupId)
        {
            string display = LookupDisplay(lookupId).ToLower();
            if (display.Length == 0) return "text-muted";
            if (Regex.IsMatch(display, @"\bnot\b|\bnon\b|non-|\bno\b")) return "text-danger";
            if (display.Contains("partial") || display.Contains("limited")) return "text-warning";
            return "text-success";
        }

        /// <summary>
        /// An HTML table of the pack's criterion ratings (criteria 1 to 11) of its external
        /// moderation, or of its internal moderation when external is false.
        /// </summary>
        public static string ReturnComplianceStatusTable(oExaminationDocumentPack pack, bool external)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<table class=\"table table-condensed\"><tr><th>Criterion</th><th>Compliance</th></tr>");
            foreach (KeyValuePair<int, int> criterion in CriterionRatings(pack, external))
            {
                html.Append("<tr><td>Criterion ").Append(criterion.Key).Append("</td><td><span class=\"")
                    .Append(ReturnOverallComplianceClass(criterion.Value)).Append("\">")
                    .Append(HttpUtility.HtmlEncode(criterion.Value > 0 ? LookupDisplay(criterion.Value) : "Not rated")).Append("</span></td></tr>");
            }
            html.Append("</table>");
            return html.ToString();
        }

        /// <summary>
        /// The HTML moderation summary of a pack (the form's Entity): the moderator, the date the
        /// moderation was completed, the overall rating with its reason, and the criterion table;
        /// external or internal moderation as external says.
        /// </summary>
        public static string ReturnComplianceSummary(object entity, oUser moderator, bool external)
        {
            oExaminationDocumentPack pack = (oExaminationDocumentPack)entity;
            int summary = external ? pack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary : pack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary;
            string reason = external ? pack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason : pack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason;
            DateTime completed = external ? pack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMDateModerationComplete : pack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMDateModerationComplete;

            StringBuilder html = new StringBuilder();
            html.Append("<p><strong>").Append(external ? "External" : "Internal").Append(" moderator:</strong> ")
                .Append(HttpUtility.HtmlEncode(moderator == null ? string.Empty : (moderator.name + " " + moderator.surname).Trim())).Append("<br>");
            html.Append("<strong>Moderation completed:</strong> ").Append(completed.Year > 1901 ? utils.formatDateToString(completed) : "Not completed").Append("<br>");
            html.Append("<strong>Overall compliance:</strong> <span class=\"").Append(ReturnOverallComplianceClass(summary)).Append("\">")
                .Append(HttpUtility.HtmlEncode(summary > 0 ? LookupDisplay(summary) : "Not rated")).Append("</span>");
            if (!string.IsNullOrEmpty(reason)) html.Append("<br>").Append(HttpUtility.HtmlEncode(reason));
            html.Append("</p>");
            html.Append(ReturnComplianceStatusTable(pack, external));
            return html.ToString();
        }

        /// <summary>
        /// The criterion ratings of the pack by criterion number: the properties
        /// ExternalModeration_...EMCRITERION{n}Compliance (or InternalModeration_...IMCRITERION{n}Compliance).
        /// </summary>
        private static SortedDictionary<int, int> CriterionRatings(oExaminationDocumentPack pack, bool external)
        {
            Regex name = new Regex(external ? @"^ExternalModeration_.*_EMCRITERION(\d+)Compliance$" : @"^InternalModeration_.*_IMCRITERION(\d+)Compliance$");
            SortedDictionary<int, int> ratings = new SortedDictionary<int, int>();
            foreach (PropertyInfo property in typeof(oExaminationDocumentPack).GetProperties())
            {
                Match match = name.Match(property.Name);
                if (match.Success && property.PropertyType == typeof(int))
                    ratings[int.Parse(match.Groups[1].Value)] = (int)property.GetValue(pack, null);
            }
            return ratings;
        }

        /// <summary>
        /// The display of the pal_surfaceLookup row with the recId; empty when there is none.
        /// </summary>
        private static string LookupDisplay(int lookupId)
        {
            if (lookupId <= 0) return string.Empty;
            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId.ToString(), "", "pal_", false))
                return lookup.display;
            return string.Empty;
        }

        #endregion
    }
}
