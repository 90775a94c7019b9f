/*
 * Builds the read-only view of an examination document pack record and drives the page's first
 * load. On the first non-postback request, Page_Load reads the surface context from the
 * "SurfaceControlParcel" session entry and then removes it. If no item is in that context, it
 * stores a new parcel holding an empty item and redirects to itself. Published apps are then
 * rendered by PopulateSurfaceViewCustom. That method sets edit and group visibility from the
 * user's level, loads the first matching pack from the "publ_" source, and resolves each stored
 * lookup id into display text on a label. It then sets dropdown state, binds child grids,
 * attachments and notes, and refreshes the update panel. Both methods log any exception and send
 * the browser to "/error".
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_view : ISurfaceBase
{
    #region PopulateSurfaceView
    /// <summary>
    /// Fills the view panel for one surface item. isChild only affects how group container ids are
    /// built; the grid loop further down looks controls up without the suffix. Every failure,
    /// including int.Parse on bad field metadata, lands in the catch at the end.
    /// </summary>
    private void PopulateSurfaceViewCustom(oSurfaceItem _surfaceItem, bool isChild = false)
    {
        try
        {
            string sfx = "";
            // Child views prefix group ids with the surface id. For example, surfaceId 12 and
            // field "Info" give "divv12Info", while a top-level view looks for "divvInfo".
            if (isChild) sfx = _surfaceItem.surfaceId.ToString();
            DataTable dtSfields = this.MainFieldTable;
            var ef = this.MainFieldTable.AsEnumerable();
            // The edit button carries the item's recId as its command argument, so a click can
            // tell which record to open.
            this.btnEdit.CommandArgument = _surfaceItem.recId.ToString();
            oUser user = handler.ReturnUser();
            oSetup setup = handler.ReturnSetup();
            // Non-candidate users are checked on their own userType, while candidate users are
            // checked on mimicUserType. For example, with editAccessType 3, a non-candidate of
            // type 4 sees the button, but a candidate whose mimicUserType is 2 does not.
            this.btnEdit.Visible = (user.userType >= this.MainGridOptions.editAccessType && user.userType != (int)enumUserSecurityLevel.CANDIDATE) ||
                                    (user.mimicUserType >= this.MainGridOptions.editAccessType && user.userType == (int)enumUserSecurityLevel.CANDIDATE);
            var expandAccordians = "";

            // Only STEPNAV and GROUPHEADING rows are visited here. Their visibility is set before
            // any field values are written.
            foreach (DataRow dr in (from groupHeads in this.MainFieldTable.AsEnumerable()
                                    where groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)enumSurfaceFieldType.STEPNAV) ||
                                          groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)enumSurfaceFieldType.GROUPHEADING)
                                    select groupHeads).ToList<DataRow>())
            {
                
                var fName = dr["surfaceFieldName"].ToString();

                var requiresPermission = int.Parse(dr["surfaceFieldTypeId"].ToString());
                var accessLevel = 0;
                // If accessLevel is empty or not numeric, TryParse leaves 0, so the group is shown
                // to any user whose userType is at least 0.
                int.TryParse(dr["accessLevel"].ToString(), out accessLevel);


                // FindControl returns null when no container with this id is in the view panel;
                // such a row is then skipped.
                var groupBox = pnlSurfaceView.FindControl("divv" + sfx + fName);

                var isHidden = false;
                // A row that is marked hidden, or whose container is missing, keeps whatever
                // Visible state it already had. Only other rows are switched by access level.
                bool.TryParse(dr["isHidden"].ToString(), out isHidden);
                if (groupBox != null & !isHidden) groupBox.Visible = (user.userType >= accessLevel);

            }
            #region additions

            // A default instance is created first so later property reads still work when no pack
            // matches this item.
            oExaminationDocumentPack exDocPack = new oExaminationDocumentPack();

            // Packs are read from the "publ_" source by itemId equal to the surface item's recId.
            // Only the first match is used, and the loop breaks on it.
            foreach (var xDocPack in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationDocumentPack), "itemId", _surfaceItem.recId.ToString(), "", "publ_"))
            {
                exDocPack = (oExaminationDocumentPack)xDocPack;
                break;
            }

            // Entity is set to the loaded pack, or to the empty default if none matched.
            this.Entity = exDocPack;



            #region DocumentPackInformation

            // The free-text pack name is HTML-encoded before it is put into the label.
            if (exDocPack.DocumentPackInformation_DocumentPack != string.Empty)
            {
                lblvDocumentPackInformation_DocumentPack.Text = Server.HtmlEncode(exDocPack.DocumentPackInformation_DocumentPack);
            }
            

            #endregion
            #region ExternalModeration


            // Each compliance field holds a lookup record id. It is matched against recId in the
            // "pal_" lookup source, and the first match's display text goes into the label. If
            // nothing matches, the label keeps its markup text.
            if (exDocPack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.Text = lookup.display;
                    break;
                }

            }

            if (exDocPack.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.Text = lookup.display;
                    break;
                }

            }
            if (exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.Text = lookup.display;
                    break;
                }

            }
            #endregion

            #region InternalModeration

            // The internal moderation criteria use the same lookup pattern as the external ones
            // above, each writing to its own label.
            if (exDocPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.Text = lookup.display;
                    break;
                }

            }
            if (exDocPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.Text = lookup.display;
                    break;
                }

            }
            if (exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.Text = lookup.display;
                    break;
                }

            }


            #endregion

            #region Summary Page

            // The revision is written with no emptiness check, so this label is always
            // overwritten.
            lblvDocumentPackInformation_Revision.Text = exDocPack.DocumentPackInformation_Revision.ToString();

            // The internal compliance summary fills the status value on the document pack
            // information section. The same id is resolved again further down for the internal
            // moderation section's own label.
            if (exDocPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.ToString(), "", "pal_"))
                {
                    lblvDocumentPackInformation_InternalModerationStatusValue.Text = lookup.display;
                    break;
                }
            }

            // The external summary is likewise resolved twice: here for the pack information
            // status, and later for the external moderation label.
            if (exDocPack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.ToString(), "", "pal_"))
                {
                    lblvDocumentPackInformation_ExternalModerationStatusValue.Text = lookup.display;
                    break;
                }
            }


            if (exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.Text = lookup.display;
                    break;
                }
            }

            if (exDocPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.Text = lookup.display;
                    break;
                }
            }

            // General remarks are copied as-is into the control's Value rather than Text, and only
            // when they are not empty.
            if (exDocPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS != string.Empty)
            {
                lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS.Value = exDocPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS;
            }


            if (exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.Text = lookup.display;
                    break;
                }
            }

            if (exDocPack.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.Text = lookup.display;
                    break;
                }
            }

            if (exDocPack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS != string.Empty)
            {
                lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS.Value = exDocPack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS;
            }


            if (exDocPack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.Text = lookup.display;
                    break;
                }
            }
            // This is the second resolution of the internal summary id, this time filling the
            // internal moderation section's label.
            if (exDocPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.Text = lookup.display;
                    break;
                }
            }





            // The reason text for the summary is assigned to Value without a lookup, because it is
            // free text rather than a lookup id.
            if (exDocPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason != string.Empty)
            {
                lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason.Value = exDocPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason;

            }

            if (exDocPack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason != string.Empty)
            {
                lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason.Value = exDocPack.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason;
            }

            // Criterion 10 exists only in the marking-guideline part, so it is filled here next to
            // the question-paper criteria 3 to 7.
            if (exDocPack.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.Text = lookup.display;
                    break;
                }
            }
            if (exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.Text = lookup.display;
                    break;
                }
            }
            if (exDocPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.Text = lookup.display;
                    break;
                }
            }
            if (exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.Text = lookup.display;
                    break;
                }
            }
            if (exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.Text = lookup.display;
                    break;
                }
            }
            if (exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.Text = lookup.display;
                    break;
                }
            }

            if (exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.Text = lookup.display;
                    break;
                }
            }
            if (exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.Text = lookup.display;
                    break;
                }
            }
            if (exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.Text = lookup.display;
                    break;
                }
            }
            if (exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.Text = lookup.display;
                    break;
                }
            }
            if (exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.ToString(), "", "pal_"))
                {
                    lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.Text = lookup.display;
                    break;
                }
            }
            if (exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exDocPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.ToString(), "", "pal_"))
                {
                    lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.Text = lookup.display;
                    break;
                }
            }

            #endregion



            // DATASELECT rows name related field ids in relationalFields. Each related field that
            // is a MODELDROPDOWN has its state set through the three-argument overload, together
            // with the selecting row. This happens before the dropdown rows themselves are handled
            // below.
            foreach (DataRow dr in (from relFlds1 in ef
                                    where relFlds1.Field<int>("surfaceFieldTypeId").Equals((int)enumSurfaceFieldType.DATASELECT)
                                    select relFlds1).ToList<DataRow>())
            {
                var relFlds = dr["relationalFields"].ToString();
                foreach (oSurfaceField relField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relFlds, "", "pal_"))
                    if (relField.surfaceFieldTypeId == (int)enumSurfaceFieldType.MODELDROPDOWN) this.SetSurfaceControlState(_surfaceItem, dr, relField);
            }
            // Each MODELDROPDOWN field then gets the two-argument overload for its own state.
            foreach (DataRow dr in (from ctrlFlds in ef
                                    where ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)enumSurfaceFieldType.MODELDROPDOWN)
                                    select ctrlFlds).ToList<DataRow>())
                this.SetSurfaceControlState(_surfaceItem, dr);

            #endregion

            // Each SURFACEGRID field binds the child records of a related surface into the
            // repeater inside that field's grid panel.
            foreach (DataRow dr in (from grids in ef
                                    where grids.Field<int>("surfaceFieldTypeId").Equals((int)enumSurfaceFieldType.SURFACEGRID)
                                    select grids).ToList<DataRow>())
            {
                var isControlled = false;
                bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                // int.Parse throws on a missing or non-numeric surfaceId, and the outer catch
                // turns that into a redirect to "/error".
                var relSid = int.Parse(dr["surfaceId"].ToString());
                var surfaceFieldName = dr["surfaceFieldName"].ToString();
                var relationalSurface = dr["relationalSurface"].ToString();
                var relationalValues = dr["relationalValues"].ToString();

                var isReadOnly = false;
                bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);

                var assignParent = false;
                // defaultToCurrent is read into assignParent, which decides the fallback query
                // below.
                bool.TryParse(dr["defaultToCurrent"].ToString(), out assignParent);

                var compare = false;
                bool.TryParse(dr["isComparable"].ToString(), out compare);

                var div = (HtmlGenericControl)this.pnlSurfaceView.FindControl("divv" + surfaceFieldName);
                var pnlSurfaceGrid = (Panel)null;
                // The grid panel id follows the pattern "pnlSurfaceGrid_v0_" plus the field name.
                // It stays null when the panel is absent, and binding is then skipped.
                if (this.pnlSurfaceView.FindControl("pnlSurfaceGrid_v0_" + surfaceFieldName) != null) pnlSurfaceGrid = (Panel)this.pnlSurfaceView.FindControl("pnlSurfaceGrid_v0_" + surfaceFieldName);

                var pnlSurfaceCompare = (Panel)null;
                // The compare panel uses the same naming pattern; a null panel disables compare
                // mode for this grid.
                if (this.pnlSurfaceView.FindControl("pnlSurfaceCompare_v0_" + surfaceFieldName) != null) pnlSurfaceCompare = (Panel)this.pnlSurfaceView.FindControl("pnlSurfaceCompare_v0_" + surfaceFieldName);
                if (this.pnlSurfaceView.FindControl("pnlSurfaceForm_v0_" + surfaceFieldName) != null) _ = (Panel)this.pnlSurfaceView.FindControl("pnlSurfaceView_v0_" + surfaceFieldName);



                
                // A grid with no "divv" container in the view is skipped entirely.
                if (div != null)
                {
                    var childData = new DataTable();
                    var dtSid = 0;
                    var oSurf = new oSurface();
                    var isPub = false;

                    // The child surface is found by its name, taken from relationalSurface. The
                    // first match supplies the id, the object and the published flag.
                    foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", relationalSurface, "", "pal_"))
                    {
                        dtSid = surface.recId;
                        oSurf = surface;
                        isPub = surface.isPublished;
                        break;
                    }

                    // If no surface matched, dtSid stays 0 and nothing is bound for this grid.
                    if (dtSid > 0)
                    {


                        var dtVid = 0;
                        // If relationalValues is not numeric, dtVid is 0, and that 0 is passed on
                        // to the child queries.
                        int.TryParse(relationalValues, out dtVid);
                        // Controlled grids always use the summarized query. Other grids query
                        // published or unpublished data depending on the child surface's flag.
                        if (isControlled)
                            childData = xData.GetChildSurfaceQueryDataSummarized(dtSid, base.SurfaceAppItemId, dtVid);
                        else
                        {
                            if (isPub) childData = xData.GetChildPublishedSurfaceData(dtSid, base.SurfaceAppItemId, user.recId, dtVid);
                            else childData = xData.GetChildSurfaceQueryData(dtSid, base.SurfaceAppItemId, dtVid);

                            // The fallback applies only when defaultToCurrent is set. It is
                            // entered either when the current item has no child rows, or when the
                            // current item id is 0 and rows were found.
                            if ((childData.Rows.Count == 0 & assignParent) || (base.SurfaceAppItemId == 0 && assignParent && childData.Rows.Count > 0))
                            {
                                var dtf = new DataTable();
                                if (utils.verifySession("user")) { _ = ((oUser)Session["user"]).recId; }
                                var flds = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", dtSid.ToString(), "", "pal_");

                                // Only an empty result is refetched, using item id 0 and value 0.
                                // For example, item 15 with no child rows and defaultToCurrent set
                                // is queried again as item 0.
                                if (childData.Rows.Count == 0)
                                {
                                    if (isPub) childData = xData.GetChildPublishedSurfaceData(dtSid, 0, user.recId, 0);
                                    else childData = xData.GetChildSurfaceQueryData(dtSid, 0, 0);
                                }
                            }
                        }
                        if (pnlSurfaceGrid != null)
                        {

                            Repeater rptr = null;
                            // Every Repeater directly inside the grid panel is bound to the same
                            // table. rptr ends up holding the last one found.
                            foreach (var child in pnlSurfaceGrid.Controls)
                                if (child.GetType() == typeof(Repeater))
                                {
                                    rptr = (Repeater)child;

                                    // Aggregates are set on childData before it becomes the DataSource,
                                    // so the bound repeater shows the table after SetAggregates
                                    // has run.
                                    SetAggregates(childData, dtSid);

                                    rptr.DataSource = childData;
                                    rptr.DataBind();

                                    // The "childButtons" session entry is cleared after each bind.
                                    utils.disposeSession("childButtons");

                                }
                            // In compare mode the compare dropdowns are bound from the child
                            // surface, and the compare panel replaces the grid on screen.
                            if (compare && pnlSurfaceCompare != null)
                            {
                                this.BindCompareDropdowns(oSurf, surfaceFieldName);

                                pnlSurfaceCompare.Visible = true;
                                pnlSurfaceGrid.Visible = false;

                            }


                            else if (rptr != null && rptr.Items.Count > 0 && childData.Rows.Count > 0 && childData.Columns["itemId"] != null)
                            {
                                
                                // Read-only and controlled grids never auto-open a child.
                                // Otherwise only the first grid option row for the child surface
                                // is checked, because the loop breaks after it whether or not it
                                // qualifies.
                                if (!isReadOnly && !isControlled)
                                    foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", oSurf.recId.ToString(), "", "pal_"))
                                    {
                                        // If editing is allowed and the edit type is 3, the first
                                        // child row is opened through EditChild, in the first
                                        // repeater item.
                                        if (gridOptions.allowEdit && gridOptions.surfaceGridEditTypeId == 3)
                                        {
                                            // The else-if above guarantees at least one row and an
                                            // "itemId" column. A non-numeric itemId still throws,
                                            // and the outer catch handles it.
                                            var itemId = int.Parse(childData.Rows[0]["itemId"].ToString());
                                            var ri = rptr.Items[0];
                                            this.EditChild(itemId, ri, false);
                                        }
                                        break;
                                    }

                            }
                            


                        }

                        



                    }


                }
            }
            // Attachments and notes are bound by the item's recId after all field and grid work is
            // done.
            this.BindSurfaceAttachments(_surfaceItem.recId);
            this.BindSurfaceNotes(_surfaceItem.recId);
            var groupIds = "";
            // For controlled STEPNAV groups whose id appears pipe-delimited in expandAccordians,
            // such as "|4|", "tog" plus the field name is added to a comma-separated list. For
            // example, groups Alpha (id 4) and Beta (id 9) give "togAlpha,togBeta".
            foreach (DataRow dr in (from groups in ef
                                    where groups.Field<int>("surfaceFieldTypeId").Equals((int)enumSurfaceFieldType.STEPNAV)
                                    select groups).ToList<DataRow>())
            {
                var groupCtrl = false;
                bool.TryParse(dr["isControlled"].ToString(), out groupCtrl);
                var gId = int.Parse(dr["recId"].ToString());
                var fName = dr["surfaceFieldName"].ToString();
                if (groupCtrl)
                {
                    if (expandAccordians.Contains("|" + gId + "|"))
                    {
                        if (groupIds == string.Empty) groupIds = "tog" + fName;
                        else groupIds += "," + "tog" + fName;
                    }
                }

            }
            // The list is kept in ViewState so it travels with the page across postbacks.
            this.ViewState["ExpandSurfaceGroupAccordianIds"] = groupIds;
            this.SetCustomVisible();
            // The update panel is refreshed last so that it carries every change made above.
            this.upSurface.Update();
        }
        catch (Exception ex)
        {
            // The method name is taken by reflection and logged together with the session user.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, this.Session["user"]);
            // Passing false to Redirect lets the request finish without aborting the thread, so no
            // code may rely on execution stopping here.
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region main
    protected void Page_Init(object sender, EventArgs e) { }

    /// <summary>
    /// The first request needs a context parcel in session and moves it into page properties.
    /// Postbacks skip that step and only reload the form content type before returning.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!this.Page.IsPostBack)
            {


                // Without a parcel, the page cannot know which app or item to show.
                if (utils.verifySession("SurfaceControlParcel"))
                {

                    var scp = (oSurfaceControlParcel)this.Session["SurfaceControlParcel"];
                    this.SurfaceApp = scp.SurfaceApp;
                    this.SurfaceAppItem = scp.SurfaceAppItem;
                    this.SurfaceAppItemId = scp.SurfaceAppItem.recId;
                    this.ParentSurfaceItemId = scp.ParentSurfaceItemId;
                    this.ParentSurfaceId = scp.ParentSurfaceId;
                    this.ChildParentSurfaceId = scp.ChildParentSurfaceId;
                    this.ChildParentSurfaceItemId = scp.ChildParentSurfaceItemId;
                    this.IsChildSurface = scp.IsChildSurface;
                    this.IsSubChildSurface = scp.IsSubChildSurface;
                    this.IsClone = scp.IsClone;
                    this.IsFromView = scp.IsView;
                    // The parcel is removed once read, so it is used by only one first load.
                    utils.disposeSession("SurfaceControlParcel");
                }
                else
                {
                    // The redirect strips the query string. The return is needed because Redirect
                    // with false keeps running the rest of the method.
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                    return;
                }

            }

            // This runs on every request, postbacks included, whenever an app is set.
            if (this.SurfaceApp != null)
                this.PopulateSurfaceFormContentType(this.SurfaceApp.recId);
            if (!this.Page.IsPostBack)
            {

                this.btnNew.Enabled = true;

                if (this.SurfaceAppItem != null)
                {
                    // Published apps get the custom pack view from this file; all others use the
                    // generic PopulateSurfaceView.
                    if (this.SurfaceApp.isPublished)
                        this.PopulateSurfaceViewCustom(this.SurfaceAppItem);
                    else
                        this.PopulateSurfaceView(this.SurfaceAppItem);
                    this.TogglePanels("pnlSurfaceView");

                }
                else
                {
                    // With no item, a fresh parcel carries the current context plus an empty,
                    // non-null item. The redirected load therefore finds an item and takes the
                    // view branch instead of redirecting again.
                    var scp = new oSurfaceControlParcel();
                    scp.SurfaceApp = this.SurfaceApp;
                    scp.SurfaceAppItem = new oSurfaceItem();
                    scp.ParentSurfaceId = this.ParentSurfaceId;
                    scp.ParentSurfaceItemId = this.ParentSurfaceItemId;
                    scp.ChildParentSurfaceId = this.ChildParentSurfaceId;
                    scp.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                    scp.IsChildSurface = this.IsChildSurface;
                    scp.IsSubChildSurface = this.IsSubChildSurface;
                    scp.IsClone = this.IsClone;

                    this.Session["SurfaceControlParcel"] = scp;

                    // The redirect reloads the same path, so the next first load picks up the
                    // parcel just stored.
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);

                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    # endregion
}
