/*
 * Callback handlers that run after a parameter of a medium or of its container is changed or read
 * back, in three variants: unsuffixed handlers use CObject5006_200, and the _300 and _310 handlers
 * use CObject5006_300 and CObject5006_310. Every handler except Set_Calculation_310 builds a fresh
 * container object and fills it from the flat a_params list with a shared cursor. The list holds
 * the container block first, then the selected medium's index, then that medium's block. The
 * handler then adjusts densities, limits or gas-correction values and writes both blocks back into
 * the same list from the start. No state survives between calls; a_params is the only channel in
 * and out.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;
using System.Resources;

namespace IXRIRIO.Trovis5006_TV4
{
    public partial class CMain
    {
        /// <summary>
        /// Entry point for the _310 variant. It forwards the parameter list to SetData_310 in
        /// data-input mode and passes no delayed operations on.
        /// </summary>
        public static CSimpleActionResult Set_Calculation_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // The result of SetData_310 is handed back unchanged, so any failure it reports
            // reaches the caller as is.
            return SetData_310(a_params, TSetDataType.SET_DATAINPUT, a_applicationInfo);
        }

        /********************************************************************
         * Called after changing one of the following values:
         * - rProcessMaximum
         * - rProcessMinimum
         * - NOperating
         * - rProcessOperating
         * - NFailSafe 
         * - rProcessFailSafe
         ***************************************************************************/
        public static CSimpleActionResult Set_BeginEndRef(IList<ITreeItem> a_params,
                                                      IApplicationInfo a_applicationInfo,
                                                      IList<IDelayedOperation> a_delayedOperations)
        {
            // A new container is built on every call, so every value it uses has to come from
            // a_params. Nothing from an earlier call is remembered.
            CObject5006_200 container = new CObject5006_200();
            int i = 0;
            // extractData reads the container block from position 0 and leaves i on the first slot
            // after it. The medium index must sit exactly there.
            container.container.extractData(a_params, ref i);

            // The post-increment reads the medium index and moves i past it, so medium.ExtractData
            // starts on the first slot of the medium block. For example, if the container block
            // takes slots 0 to 19, the index is read from slot 20 and the medium data starts at
            // slot 21.
            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            // This fills the medium object returned by getMedium. It must run before SetDensity so
            // that the density is recomputed from the values just edited, not from defaults.
            medium.ExtractData(a_params, ref i);

            // SetDensity takes the medium index rather than the medium object, so the container
            // looks the medium up again by number. It recalculates that medium's density values
            // from the freshly extracted inputs.
            container.SetDensity(nMedium);

            i = 0;
            // The cursor is reset because write-back uses the same slot layout as extraction,
            // starting at position 0. The container block is rewritten first, so updateMediumData
            // continues from where updateData stops.
            container.container.updateData(a_params, ref i);
            // updateMediumData is called on the container, not on the medium, and writes the
            // medium block after the container block. This puts the recalculated density values
            // back into a_params, where the caller sees them.
            container.updateMediumData(a_params, ref i);

            // This relies on an implicit conversion from bool to CSimpleActionResult; no failure
            // result is produced on this path.
            return true;
        }

        /********************************************************************
        * Called after changing one of the following values:
        * - rProcessMaximum
        * - rProcessMinimum
        * - NOperating
        * - rProcessOperating
        * - NFailSafe 
        * - rProcessFailSafe
        ***************************************************************************/
        public static CSimpleActionResult Set_BeginEndRef_300(IList<ITreeItem> a_params,
                                                      IApplicationInfo a_applicationInfo,
                                                      IList<IDelayedOperation> a_delayedOperations)
        {
            // This is the same read, recalculate and write-back sequence as Set_BeginEndRef, but
            // it uses the CObject5006_300 container and its medium layout.
            CObject5006_300 container = new CObject5006_300();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            // The density is recalculated only after the medium block has been extracted, so the
            // edited begin, end or reference values are the ones used.
            container.SetDensity(nMedium);

            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /********************************************************************
        * Called after changing one of the following values:
        * - rProcessMaximum
        * - rProcessMinimum
        * - NOperating
        * - rProcessOperating
        * - NFailSafe 
        * - rProcessFailSafe
        ***************************************************************************/
        public static CSimpleActionResult Set_BeginEndRef_310(IList<ITreeItem> a_params,
                                                      IApplicationInfo a_applicationInfo,
                                                      IList<IDelayedOperation> a_delayedOperations)
        {
            // This is the same sequence for the _310 variant. Here getMedium is used rather than
            // getMedium310, so the medium is handled through the plain CMedium interface.
            CObject5006_310 container = new CObject5006_310();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            // The recalculation must come between extraction and write-back. Otherwise the values
            // written back would be the unchanged inputs.
            container.SetDensity(nMedium);

            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /********************************************************************
         * Called after changing the following value:
         * - limitVolumeInPercent
         * 
         * ******************************************************************/
        public static CSimpleActionResult Set_Rho_mix(IList<ITreeItem> a_params,
                                                      IApplicationInfo a_applicationInfo,
                                                      IList<IDelayedOperation> a_delayedOperations)
        {
            // set GUI language
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            // process input data (medium data)
            CObject5006_200 container = new CObject5006_200();
            // The cursor is shared by both extraction calls and must start at 0, where the
            // container block begins.
            int i = 0;
            container.container.extractData(a_params, ref i);

            // After this read, i points at the first slot of the selected medium's data block.
            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            // The medium block is consumed from the current cursor position, so this call must
            // follow the index read directly.
            medium.ExtractData(a_params, ref i);

            // save actual volume limitation for later comparison
            int limitVolumeInPercentOld = container.container.limitVolumeInPercent;

            // write data by reference parameter
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            // if limitation was changed show message box
            if (limitVolumeInPercentOld != container.container.limitVolumeInPercent)
            {
                // The cast expects the application info to hold an IMessageBoxProvider under this
                // key. A value of another type raises an InvalidCastException, and a missing
                // (null) value fails on the Show call.
                IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                // Only updateData and updateMediumData run between the snapshot and this
                // comparison. The message therefore appears only when one of them changes the
                // container's limitVolumeInPercent.
                messageBoxProvider.Show(CStaticLanguage.rm.getString("STR_MSG_5"), a_applicationInfo.applicationTitle,
                                        ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.None);
            }

            // checkVolumeRateMessage returns the dialog it wants through this ref string. It stays
            // empty when there is nothing to show.
            string dialogID = "";
            // The old limit is passed so the container can compare it with its current limit when
            // choosing a dialog resource key.
            container.container.checkVolumeRateMessage(limitVolumeInPercentOld, ref dialogID);

            // An empty string is the "no dialog" signal, so any non-empty key leads to a warning
            // box.
            if (dialogID != "")
            {
                // The language is set again just before the dialog resources are looked up. The
                // strings below then come from the application's current language.
                CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

                IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                // The returned key is used twice: as the caption resource, and with "Desc"
                // appended as the description resource. For example, a key "X" needs both "X" and
                // "XDesc" in the resources. The box has a single OK button and also receives the
                // entry collection stored under "strMedia6PercentMessageBox".
                messageBoxProvider.Show(CStaticLanguage.rm.getString(dialogID),
                                        CStaticLanguage.rm.getString(dialogID + "Desc"),
                                        a_applicationInfo.applicationTitle,
                                        new string[] { CStaticLanguage.rm.getString("m_ctrlOKButton") },
                                        ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, 
                                        "strMedia6PercentMessageBox", CStaticLanguage.rm.getEntryCollection("strMedia6PercentMessageBox"));
            }

            // The warning boxes are informational only: the data has already been written back
            // before they appear, and the handler reports success either way.
            return true;
        }

        /// <summary>
        /// This is the _300 variant of Set_Rho_mix. Instead of only reacting to a changed limit, it
        /// derives the medium's limitOperatingInPercent from the ratio of the mixed density
        /// RRho_FL_mix to the density RRho_FL. Only then does it write back and check for a
        /// volume-rate dialog.
        /// </summary>
        public static CSimpleActionResult Set_Rho_mix_300(IList<ITreeItem> a_params,
                                                      IApplicationInfo a_applicationInfo,
                                                      IList<IDelayedOperation> a_delayedOperations)
        {
            // set GUI language
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            // process input data (medium data)
            CObject5006_300 container = new CObject5006_300();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            // save actual volume limitation for later comparison
            int limitVolumeInPercentOld = container.container.limitVolumeInPercent;

            // The branch selects how the operating limit is derived. When IsMCN is true, the
            // container's volume limit is scaled by the density ratio. Otherwise, the plain
            // density ratio in percent is used, capped at 100.
            if (container.container.IsMCN())
            {
                // This is truncation to int, not rounding. The + 0.01 lifts results such as
                // 75.9999 caused by floating-point error to 76 before the cast. For example,
                // limitVolumeInPercent 95, RRho_FL_mix 800 and RRho_FL 1000 give 95 * 800 / 1000 =
                // 76.0, then 76.01, then 76.
                medium.limitOperatingInPercent = (int)(container.container.limitVolumeInPercent * medium.RRho_FL_mix / medium.RRho_FL + 0.01);
            }
            else
            {
                // set selected limit for gas and steam
                int limitOperatingInPercent = (int)(100.0 * medium.RRho_FL_mix / medium.RRho_FL + 0.01);
                // The limit defaults to 100 and is lowered only when the computed ratio is below
                // 100. A mixed density above RRho_FL therefore never raises the limit over 100.
                medium.limitOperatingInPercent = 100;

                // For example, RRho_FL_mix 850 and RRho_FL 1000 give (int)(85.0 + 0.01) = 85, so
                // the limit becomes 85. A mixed density of 1100 gives 110, and the limit stays at
                // 100.
                if (limitOperatingInPercent < 100.0)
                {
                    medium.limitOperatingInPercent = limitOperatingInPercent;
                }
            }


            // write data by reference parameter
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            string dialogID = "";
            // The snapshot of limitVolumeInPercent taken before the operating limit was derived is
            // passed here. The container can then judge whether the volume-rate dialog is needed.
            container.container.checkVolumeRateMessage(limitVolumeInPercentOld, ref dialogID);

            if (dialogID != "")
            {
                CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

                IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                // This dialog uses the same layout as in Set_Rho_mix: the caption and the "Desc"
                // description both come from the returned key, with a single OK button.
                messageBoxProvider.Show(CStaticLanguage.rm.getString(dialogID),
                                        CStaticLanguage.rm.getString(dialogID + "Desc"),
                                        a_applicationInfo.applicationTitle,
                                        new string[] { CStaticLanguage.rm.getString("m_ctrlOKButton") },
                                        ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1,
                                        "strMedia6PercentMessageBox", CStaticLanguage.rm.getEntryCollection("strMedia6PercentMessageBox"));
            }

            return true;
        }

        /// <summary>
        /// This is the _310 variant. It uses the CMedium310 form of the medium and warns when
        /// writing the data back changes the mixed density RRho_FL_mix.
        /// </summary>
        public static CSimpleActionResult Set_Rho_mix_310(IList<ITreeItem> a_params,
                                                      IApplicationInfo a_applicationInfo,
                                                      IList<IDelayedOperation> a_delayedOperations)
        {
            // set GUI language
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            // process input data (medium data)
            CObject5006_310 container = new CObject5006_310();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            // getMedium310 returns the _310 medium type, whose extraction layout is the one this
            // variant's a_params carries.
            CMedium310 medium = container.getMedium310(nMedium);
            medium.ExtractData(a_params, ref i);

            // This snapshot is taken after extraction and before write-back. A later difference
            // can therefore only come from updateData or updateMediumData.
            double oldRho = medium.RRho_FL_mix;

            // write data by reference parameter
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            // show warning if overflow will occure
            if (oldRho != medium.RRho_FL_mix)
            {
                CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

                IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                // The comparison above is an exact double comparison, so any change at all in
                // RRho_FL_mix shows the fixed STR_MSG_7 warning. No dialog key is computed in this
                // variant.
                messageBoxProvider.Show(CStaticLanguage.rm.getString("STR_MSG_7"),
                                        CStaticLanguage.rm.getString("STR_MSG_7Desc"),
                                        a_applicationInfo.applicationTitle,
                                        new string[] { CStaticLanguage.rm.getString("m_ctrlOKButton") },
                                        ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1,
                                        "strMedia6PercentMessageBox", CStaticLanguage.rm.getEntryCollection("strMedia6PercentMessageBox"));
            }

            return true;
        }

        /********************************************************************
         * Called after changing one of the following values:
         * - NOpSel
         * - limitVolumeInPercent
         * 
         * ******************************************************************/
        public static CSimpleActionResult Set_Rho_FL(IList<ITreeItem> a_params,
                                                     IApplicationInfo a_applicationInfo,
                                                     IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_200 container = new CObject5006_200();
            // In the Set_Rho_FL handlers, the list carries one extra leading slot, so the
            // container block starts at position 1 instead of 0.
            int i = 0;

            // The operating-mode value occupies slot 0. The post-increment moves i to 1, where
            // extractData expects the container block.
            TOperatingMode operatingMode = (TOperatingMode)a_params[i++].intValue;

            // Because i is already 1, the container block is read from slot 1 onward. The medium
            // index and medium block follow it as in the other handlers.
            container.container.extractData(a_params, ref i);

            int nSelectedMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nSelectedMedium);
            medium.ExtractData(a_params, ref i);

            // set density by volume limit
            medium.RRho_FL_mix = medium.RRho_FL * medium.limitOperatingInPercent / container.container.limitVolumeInPercent;

            // write data by reference parameter
            i = 1;
            // The mixed density is RRho_FL scaled by limitOperatingInPercent /
            // limitVolumeInPercent. For example, RRho_FL 1000, limitOperatingInPercent 90 and
            // limitVolumeInPercent 100 give 900. The divisor is expected to be non-zero.
            // Write-back restarts at 1 rather than 0, so the operating-mode slot is left as it was
            // and the container block lands where it was read from.
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);
            return true;
        }

        /// <summary>
        /// This is the _300 copy of Set_Rho_FL. It uses the same slot layout with the leading
        /// operating-mode slot, and the same scaling of RRho_FL by limitOperatingInPercent /
        /// limitVolumeInPercent.
        /// </summary>
        public static CSimpleActionResult Set_Rho_FL_300(IList<ITreeItem> a_params,
                                                     IApplicationInfo a_applicationInfo,
                                                     IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_300 container = new CObject5006_300();
            int i = 0;

            TOperatingMode operatingMode = (TOperatingMode)a_params[i++].intValue;

            container.container.extractData(a_params, ref i);

            int nSelectedMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nSelectedMedium);
            medium.ExtractData(a_params, ref i);

            // set density by volume limit
            medium.RRho_FL_mix = medium.RRho_FL * medium.limitOperatingInPercent / container.container.limitVolumeInPercent; 

            // write data by reference parameter
            i = 1;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);
            return true;
        }

        /// <summary>
        /// This is the _310 copy of Set_Rho_FL. It works on CMedium310 and follows the same layout
        /// and formula.
        /// </summary>
        public static CSimpleActionResult Set_Rho_FL_310(IList<ITreeItem> a_params,
                                                     IApplicationInfo a_applicationInfo,
                                                     IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_310 container = new CObject5006_310();
            int i = 0;

            TOperatingMode operatingMode = (TOperatingMode)a_params[i++].intValue;

            container.container.extractData(a_params, ref i);

            int nSelectedMedium = a_params[i++].intValue;

            CMedium310 medium = container.getMedium310(nSelectedMedium);
            medium.ExtractData(a_params, ref i);

            // set density by volume limit
            medium.RRho_FL_mix = medium.RRho_FL * medium.limitOperatingInPercent / container.container.limitVolumeInPercent;
            
            // write data by reference parameter
            i = 1;
            // The cursor restarts at 1, matching the extraction offset, so slot 0 is not
            // overwritten by container data.
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);
            return true;
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GB
        * **********************************************************************************/
        public static CSimpleActionResult PostEdit_Rho_GB(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // The GB and GL edit handlers share one body, because the same round trip serves both
            // values.
            return PostEdit_Rho(a_params, a_applicationInfo, a_delayedOperations);
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GL
        * **********************************************************************************/
        public static CSimpleActionResult PostEdit_Rho_GL(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // This delegates to the same shared handler as PostEdit_Rho_GB.
            return PostEdit_Rho(a_params, a_applicationInfo, a_delayedOperations);
        }

        /**************************************************************************************/
        private static bool PostEdit_Rho(IList<ITreeItem> a_params,
                                         IApplicationInfo a_applicationInfo,
                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_200 container = new CObject5006_200();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            // write data by reference parameter
            i = 0;
            // No value is changed between extraction and write-back. What this handler contributes
            // is whatever extractData, ExtractData, updateData and updateMediumData derive or
            // normalise during the round trip.
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GB
        * **********************************************************************************/
        public static CSimpleActionResult PostEdit_Rho_GB_300(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // The _300 GB edit handler shares its body with the _300 GL handler.
            return PostEdit_Rho_300(a_params, a_applicationInfo, a_delayedOperations);
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GB
        * **********************************************************************************/
        public static CSimpleActionResult PostEdit_Rho_GB_310(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // The _310 GB edit handler shares its body with the _310 GL handler.
            return PostEdit_Rho_310(a_params, a_applicationInfo, a_delayedOperations);
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GL
        * **********************************************************************************/
        public static CSimpleActionResult PostEdit_Rho_GL_300(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // The _300 GL edit handler delegates to the same body as the _300 GB handler.
            return PostEdit_Rho_300(a_params, a_applicationInfo, a_delayedOperations);
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GL
        * **********************************************************************************/
        public static CSimpleActionResult PostEdit_Rho_GL_310(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // The _310 GL edit handler delegates to the same body as the _310 GB handler.
            return PostEdit_Rho_310(a_params, a_applicationInfo, a_delayedOperations);
        }

        /**************************************************************************************/
        private static bool PostEdit_Rho_300(IList<ITreeItem> a_params,
                                         IApplicationInfo a_applicationInfo,
                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_300 container = new CObject5006_300();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            // write data by reference parameter
            i = 0;
            // This is a pure read and write round trip for the _300 layout; no medium value is
            // altered directly.
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /**************************************************************************************/
        private static bool PostEdit_Rho_310(IList<ITreeItem> a_params,
                                         IApplicationInfo a_applicationInfo,
                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_310 container = new CObject5006_310();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            // write data by reference parameter
            i = 0;
            // This is a pure round trip for the _310 layout. The medium is taken through
            // getMedium, so the plain CMedium extraction is used.
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /********************************************************************
         * Called after changing one of the following values:
         * - IsSharedInputBlock
         * - IsSharedFailSafeReportBlock
         * - limitOperatingInPercent
         * ******************************************************************/
        private static bool PostRead_Rho(IList<ITreeItem> a_params,
                                         IApplicationInfo a_applicationInfo,
                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_200 container = new CObject5006_200();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            // setGasCorrection runs on the fully extracted medium. Its results are written back
            // only because the write-back follows it.
            medium.setGasCorrection();

            // The cursor is reset so that the container block and then the medium block are
            // rewritten in the order they were read.
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GB
        * **********************************************************************************/
        public static CSimpleActionResult PostRead_Rho_GB(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // The GB and GL read handlers both run the same gas-correction update.
            return PostRead_Rho(a_params, a_applicationInfo, a_delayedOperations);
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GL
        * **********************************************************************************/
        public static CSimpleActionResult PostRead_Rho_GL(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            return PostRead_Rho(a_params, a_applicationInfo, a_delayedOperations);
        }

        /**************************************************************************************/
        private static bool PostRead_Rho_300(IList<ITreeItem> a_params,
                                         IApplicationInfo a_applicationInfo,
                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_300 container = new CObject5006_300();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            // This is the same sequence as PostRead_Rho for the _300 layout. The gas correction is
            // set between extraction and write-back.
            medium.setGasCorrection();
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /**************************************************************************************/
        private static bool PostRead_Rho_310(IList<ITreeItem> a_params,
                                         IApplicationInfo a_applicationInfo,
                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_310 container = new CObject5006_310();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);           

            // The gas correction is applied to the _310 medium before write-back, so the caller
            // receives the corrected values.
            medium.setGasCorrection();
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GB
        * **********************************************************************************/
        public static CSimpleActionResult PostRead_Rho_GB_300(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            // This _300 read handler delegates to the shared _300 body; the GL variant below does
            // the same.
            return PostRead_Rho_300(a_params, a_applicationInfo, a_delayedOperations);
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GB
        * **********************************************************************************/
        public static CSimpleActionResult PostRead_Rho_GB_310(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            return PostRead_Rho_310(a_params, a_applicationInfo, a_delayedOperations);
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GL
        * **********************************************************************************/
        public static CSimpleActionResult PostRead_Rho_GL_300(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            return PostRead_Rho_300(a_params, a_applicationInfo, a_delayedOperations);
        }

        /**********************************************************************************
        * Called after changing one of the following values:
        * - rRho_GL
        * **********************************************************************************/
        public static CSimpleActionResult PostRead_Rho_GL_310(IList<ITreeItem> a_params,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperations)
        {
            return PostRead_Rho_310(a_params, a_applicationInfo, a_delayedOperations);
        }

        /********************************************************************
         * Called after changing one of the following values:
         * - limitVolumeInPercent
         * - IsSharedFailSafeConditions
         * - IsSharedFailSafeReportBlock
         * - IsSharedFailSafeAlarmBlock
         * ******************************************************************/
        public static CSimpleActionResult Set_Limit(IList<ITreeItem> a_params,
                                                      IApplicationInfo a_applicationInfo,
                                                      IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_200 container = new CObject5006_200();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            // The container's volume limit, read from the freshly extracted container block,
            // drives the mixed-density update below.
            int nVolume = container.container.limitVolumeInPercent;

            // In the _200 variant, the volume limit is passed as both limit arguments. The
            // medium's own limit plays no part here, unlike in the _310 variant.
            medium.Set_rho_FL_mix(nVolume, nVolume, container.container.IsMCN());

            // write data by reference parameter
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /********************************************************************
        * Called after changing one of the following values:
        * - limitVolumeInPercent
        * - IsSharedFailSafeConditions
        * - IsSharedFailSafeReportBlock
        * - IsSharedFailSafeAlarmBlock
        * ******************************************************************/
        public static CSimpleActionResult Set_Limit_300(IList<ITreeItem> a_params,
                                                  IApplicationInfo a_applicationInfo,
                                                  IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_300 container = new CObject5006_300();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            int nVolume = container.container.limitVolumeInPercent;
            // As in Set_Limit, both limit arguments receive the container's volume limit, and the
            // IsMCN flag is passed through.
            medium.Set_rho_FL_mix(nVolume, nVolume, container.container.IsMCN());

            // write data by reference parameter
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /********************************************************************
        * Called after changing one of the following values:
        * - limitVolumeInPercent
        * - IsSharedFailSafeConditions
        * - IsSharedFailSafeReportBlock
        * - IsSharedFailSafeAlarmBlock
        * ******************************************************************/
        public static CSimpleActionResult Set_Limit_310(IList<ITreeItem> a_params,
                                                  IApplicationInfo a_applicationInfo,
                                                  IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_310 container = new CObject5006_310();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            // The _310 variant works on CMedium310, which carries its own limitInPercent.
            CMedium310 medium = container.getMedium310(nMedium);
            medium.ExtractData(a_params, ref i);

            int nVolume = container.container.limitVolumeInPercent;
            // Unlike the _200 and _300 variants, the second limit comes from the medium's
            // limitInPercent rather than repeating the container's volume limit.
            medium.Set_rho_FL_mix(nVolume, medium.limitInPercent, container.container.IsMCN());

            // write data by reference parameter
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /********************************************************************
         * Called after changing the following value:
         * - NGasCorrection
         * ******************************************************************/
        public static CSimpleActionResult Set_GasCorrection(IList<ITreeItem> a_params,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_200 container = new CObject5006_200();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            // The gas-correction selector is read ahead, before ExtractData moves the cursor. At
            // this point i is the first slot of the medium block, so i + 14 is the block's
            // fifteenth slot. For example, with the medium block starting at slot 21, the selector
            // is read from slot 35.
            int nGasCorrection = a_params[i + 14].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            // A selector of 0 clears both gas-correction densities, so no stale RRho_GB or RRho_GL
            // values are written back with correction switched off.
            if (nGasCorrection == 0)
            {
                medium.RRho_GB = 0.0;
                medium.RRho_GL = 0.0;
            }

            // The selector is assigned explicitly after extraction and clearing, so the medium
            // carries exactly the value read from the list at write-back.
            medium.NGasCorrection = nGasCorrection;

            // write data by reference parameter
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /// <summary>
        /// This is the _300 copy of Set_GasCorrection. It uses the same read-ahead of the selector
        /// at offset 14 inside the medium block.
        /// </summary>
        public static CSimpleActionResult Set_GasCorrection_300(IList<ITreeItem> a_params,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_300 container = new CObject5006_300();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            // This read must come before medium.ExtractData, because the call advances i past the
            // medium block and the offset would then point elsewhere.
            int nGasCorrection = a_params[i + 14].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            if (nGasCorrection == 0)
            {
                medium.RRho_GB = 0.0;
                medium.RRho_GL = 0.0;
            }

            medium.NGasCorrection = nGasCorrection;

            // write data by reference parameter
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /// <summary>
        /// This is the _310 copy of Set_GasCorrection. It uses the plain CMedium extraction and the
        /// same offset-14 selector slot.
        /// </summary>
        public static CSimpleActionResult Set_GasCorrection_310(IList<ITreeItem> a_params,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_310 container = new CObject5006_310();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            // The offset is relative to the start of the medium block, so it depends on the _310
            // container block's length only through i.
            int nGasCorrection = a_params[i + 14].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            if (nGasCorrection == 0)
            {
                medium.RRho_GB = 0.0;
                medium.RRho_GL = 0.0;
            }

            medium.NGasCorrection = nGasCorrection;

            // write data by reference parameter
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /********************************************************************
         * Called after changing the following value:
         * - nSFactor
         * ******************************************************************/
        public static CSimpleActionResult Set_SFactor(IList<ITreeItem> a_params,
                                                      IApplicationInfo a_applicationInfo,
                                                      IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_200 container = new CObject5006_200();
            int i = 0;
            container.container.extractData(a_params, ref i);

            int nMedium = a_params[i++].intValue;

            CMedium medium = container.getMedium(nMedium);
            medium.ExtractData(a_params, ref i);

            // The reference values are looked up in the container using the medium's S factor.
            // Both lookups use the same factor, so vRef and hRef belong together.
            double vRef = container.container.get_vRef(medium.getSFactor());
            double hRef = container.container.get_hRef(medium.getSFactor());

            // The new reference values and the container's GetH result are written into the
            // medium's input data before any density is recomputed.
            medium.SetDataInput(vRef, hRef, container.container.GetH());

            // SetDensity runs after SetDataInput, so any values it reads from the medium already
            // hold the new reference data.
            container.SetDensity(nMedium);

            // write data by reference parameter
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

        /********************************************************************
        * Called after changing the following value:
        * - nSFactor
        * ******************************************************************/
        public static CSimpleActionResult Set_SFactor_300(IList<ITreeItem> a_params,
                                                      IApplicationInfo a_applicationInfo,
                                                      IList<IDelayedOperation> a_delayedOperations)
        {
            // process input data (medium data)
            CObject5006_300 container = new CObject5006_300();
            int i = 0;
            container.container.extractData(a_params, ref i);


            int nMedium = a_params[i++].intValue;

            // getMedium300 returns the _300 medium type, whose SetDataInput takes an extra
            // argument.
            CMedium300 medium = container.getMedium300(nMedium);
            medium.ExtractData(a_params, ref i);

            double vRef = container.container.get_vRef(medium.getSFactor());
            double hRef = container.container.get_hRef(medium.getSFactor());

            // The cast assumes that the CObject5006_300 container's inner container is a
            // CContainer300; otherwise it throws an InvalidCastException. Its Hs value is passed
            // as the extra input alongside vRef, hRef and H.
            medium.SetDataInput(vRef, hRef, container.container.GetH(), ((CContainer300)container.container).Hs);

            // As in Set_SFactor, the density is recomputed only after the new reference inputs are
            // stored, and it is recomputed before the write-back.
            container.SetDensity(nMedium);

            // write data by reference parameter
            i = 0;
            container.container.updateData(a_params, ref i);
            container.updateMediumData(a_params, ref i);

            return true;
        }

    }
}
