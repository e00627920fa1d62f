/*
 * Static handlers that rebuild a container-and-media model (CObject5006_200, _300 or _310) from a
 * flat list of tree items, recompute it, and hand the results back, plus helpers that return
 * default values or "low..high" range strings. Reading walks one cursor, pos, through the list: an
 * optional mode slot and other header slots, then the container block through extractData, then
 * medium blocks, with each read call moving pos past what it consumed. To hand results back, pos
 * is reset to where the container block began, and updateData and updateMediumData are replayed in
 * the same order, so the read and write layouts must stay in step. Warnings go through an
 * IMessageBoxProvider that is looked up in the application info.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using static IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager;
using static IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon;

namespace IXRIRIO.Trovis5006_TV4
{
// Class for the calculation operation (mode button) -------------------------
public partial class CMain
{
    /// <summary>
    /// Reads the container block starting at slot 0, then one medium (its row index, then its
    /// block), then the operating mode, a reference value and hMax. It derives that medium's
    /// reference volume and height from the container, scaled by the medium's S factor. It then
    /// sets the density and medium limit, and passes container and medium data back in the order
    /// they were read. The list has no leading mode slot; the mode comes after the medium block.
    /// </summary>
    public static CSimpleActionResult Set_SFactor_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // A new model is built on every call, so everything the calculation needs must be present
        // in a_params.
        CObject5006_310 pThis = new CObject5006_310();
        int pos = 0;
        // extractData leaves pos just past the container block, and every later read index depends
        // on where it stops.
        pThis.container.extractData(a_params, ref pos);

        // Media
        int pRowIndex = a_params[pos].intValue;
        pos++;
        // The medium is chosen by the row index taken from the list, not by its position in the
        // list.
        CMedium310 pMedium = pThis.getMedium310(pRowIndex);
        pMedium.ExtractData(a_params, ref pos);

        // Mode, reference value and hMax are read only for the limit calculation below and are not
        // passed back by this method.
        TOperatingMode pMode = (TOperatingMode)a_params[pos].intValue;
        pos++;
        double pVReferenz = a_params[pos].doubleValue;
        pos++;
        double hMax = a_params[pos].doubleValue;
        pos++;

        // Both reference values depend on the S factor, so the medium block must already be
        // extracted at this point.
        double pV = pThis.container.get_vRef(pMedium.getSFactor());
        double pH = pThis.container.get_hRef(pMedium.getSFactor());

        // The cast to CContainer300 gives access to Hs; if the container is of any other runtime
        // type, this line throws InvalidCastException.
        pMedium.SetDataInput(pV, pH, pThis.container.GetH(), ((CContainer300)pThis.container).Hs);

        pThis.SetDensity(pRowIndex);

        // The container block starts at slot 0 in this layout, so the write cursor goes back to 0
        // rather than to 1 as in the mode-first handlers.
        pos = 0;
        pThis.container.updateData(a_params, ref pos);
        // Only truck filling mode derives a percentage limit; every other mode falls through to
        // the fixed value below.
        if (pMode == TOperatingMode.MODE_FILLING_LEVEL_TRUCK)
        {
            // Volume scaled by the S factor cubed. For example, V = 10 with S factor 2 gives 10 *
            // 2 * 2 * 2 = 80.
            double totalVolume = pThis.container300.V * pMedium.getSFactor() * pMedium.getSFactor() * pMedium.getSFactor();
            // The first argument is the gap between reference value and hMax; for example, 5.0 and
            // 1.5 pass 3.5.
            pMedium.limitInPercent = pMedium.calculatelimitInPercent((pVReferenz - hMax), totalVolume, pThis.container.limitVolumeInPercent);
        }
        else
        {
            // Outside truck mode the limit is a fixed 100, not the container's
            // limitVolumeInPercent as in SetData_310.
            pMedium.limitInPercent = 100;
        }

        // Media
        pThis.updateMediumData(a_params, ref pos);

        // This path always reports success; the computed values travel through the update calls,
        // not through the return value.
        return true;
    }
    // ------------------------------------------------------------------------
    public static CSimpleActionResult PostEditUnit(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        CObject5006_200 pThis = new CObject5006_200();
        int pos = 0;

        // Slot 0 holds the operating mode in this layout, so the container block begins at slot 1.
        TOperatingMode pMode = (TOperatingMode)a_params[pos].intValue;
        pos++;
        if (pMode == TOperatingMode.MODE_FLOW_RATE)
        {
            pThis.container.extractData(a_params, ref pos);

            // Media
            int pRowIndex = a_params[pos].intValue;
            pos++;
            CMedium pMedium = pThis.getMedium(pRowIndex);
            pMedium.ExtractData(a_params, ref pos);
            // The three numeric slots are stepped over so that pos lands on the unit code.
            double tmp = a_params[pos].doubleValue;
            pos++;
            tmp = a_params[pos].doubleValue;
            pos++;
            tmp = a_params[pos].doubleValue;
            pos++;
            // The integer is cast straight to TMediumUnit; the code does not check it against the
            // defined values.
            TMediumUnit NUnit = (TMediumUnit)a_params[pos].intValue;
            pos++;

            pMedium.NUnit = NUnit;

            // Back to slot 1, past the mode slot, so the container is written where it was read.
            pos = 1;
            pThis.container.updateData(a_params, ref pos);

            // Media
            pThis.updateMediumData(a_params, ref pos);
        }
        return true;
    }
    // ------------------------------------------------------------------------
    public static CSimpleActionResult PostEditUnit_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // The language is set first, so the warning text fetched further down comes out in the
        // caller's language.
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
        CObject5006_300 pThis = new CObject5006_300();
        int pos = 0;

        TOperatingMode pMode = (TOperatingMode)a_params[pos].intValue;
        pos++;
        switch (pMode)
        {
            case TOperatingMode.MODE_FLOW_RATE:
                {
                    pThis.container.extractData(a_params, ref pos);

                    // Media
                    int pRowIndex = a_params[pos].intValue;
                    pos++;
                    CMedium pMedium = pThis.getMedium(pRowIndex);
                    pMedium.ExtractData(a_params, ref pos);
                    double K = a_params[pos].doubleValue;
                    pos++;
                    double N = a_params[pos].doubleValue;
                    pos++;
                    double t = a_params[pos].doubleValue;
                    pos++;
                    TMediumUnit NUnit = (TMediumUnit)a_params[pos].intValue;
                    pos++;

                    // Calculate V
                    // 9.80665 m/s^2 -> CFactor.g
                    // 100 -> CFactor.Hect
                    pThis.container.V = (K * t * CFactor.g) / (CFactor.Hect * N);

                    // Only the unit is copied onto the medium; the new volume sits on the
                    // container and is passed back with updateData.
                    pMedium.NUnit = NUnit;

                    // Back to slot 1 so that updateData starts just after the mode slot.
                    pos = 1;
                    pThis.container.updateData(a_params, ref pos);
                    // Media
                    pThis.updateMediumData(a_params, ref pos);
                    //skip data section for Medium n+1
                    pos += 4;
                    //Flow-rate or flow-rate/counter rate calculation
                    if (!pThis.updateFlowCounter(a_params, ref pos, pMode))
                    {
                        // The provider is taken from the application info under the key
                        // "MessageBoxProvider"; a stored value of another type makes this cast
                        // throw.
                        IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                        messageBox.Show(CStaticLanguage.rm.getString("STR_WARNING_COUNTER"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
                    }
                    break;
                }
            // This repeats the flow-rate branch step for step; the only difference is that
            // MODE_FLOW_RATE_COUNTER reaches updateFlowCounter.
            case TOperatingMode.MODE_FLOW_RATE_COUNTER:
                {
                    pThis.container.extractData(a_params, ref pos);

                    // Media
                    int pRowIndex = a_params[pos].intValue;
                    pos++;
                    CMedium pMedium = pThis.getMedium(pRowIndex);
                    pMedium.ExtractData(a_params, ref pos);
                    double K = a_params[pos].doubleValue;
                    pos++;
                    double N = a_params[pos].doubleValue;
                    pos++;
                    double t = a_params[pos].doubleValue;
                    pos++;
                    TMediumUnit NUnit = (TMediumUnit)a_params[pos].intValue;
                    pos++;

                    // Calculate V
                    // 9.80665 m/s^2 -> CFactor.g
                    // 100 -> CFactor.Hect
                    pThis.container.V = (K * t * CFactor.g) / (CFactor.Hect * N);

                    pMedium.NUnit = NUnit;

                    pos = 1;
                    pThis.container.updateData(a_params, ref pos);
                    // Media
                    pThis.updateMediumData(a_params, ref pos);
                    //skip data section for Medium n+1
                    pos += 4;
                    //Flow-rate or flow-rate/counter rate calculation
                    if (!pThis.updateFlowCounter(a_params, ref pos, pMode))
                    {
                        IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                        messageBox.Show(CStaticLanguage.rm.getString("STR_WARNING_COUNTER"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
                    }
                    break;
                }
            // These modes accept the unit edit without any recalculation or write-back.
            case TOperatingMode.MODE_FILLING_LEVEL: { break; }
            case TOperatingMode.MODE_PRESSURE_DIFF: { break; }
        }
        return true;
    }
    // ------------------------------------------------------------------------
    public static CSimpleActionResult PostEditUnit_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
        CObject5006_310 pThis = new CObject5006_310();

        int pos = 0;

        TOperatingMode pMode = (TOperatingMode)a_params[pos].intValue;
        pos++;
        switch (pMode)
        {
            case TOperatingMode.MODE_FLOW_RATE:
                {
                    pThis.container.extractData(a_params, ref pos);

                    // Media
                    int pRowIndex = a_params[pos].intValue;
                    pos++;
                    CMedium pMedium = pThis.getMedium(pRowIndex);
                    pMedium.ExtractData(a_params, ref pos);
                    double K = a_params[pos].doubleValue;
                    pos++;
                    double N = a_params[pos].doubleValue;
                    pos++;
                    double t = a_params[pos].doubleValue;
                    pos++;
                    TMediumUnit NUnit = (TMediumUnit)a_params[pos].intValue;
                    pos++;

                    // Calculate V
                    // 9.80665 m/s^2 -> CFactor.g
                    // 100 -> CFactor.Hect
                    pThis.container.V = (K * t * CFactor.g) / (CFactor.Hect * N);

                    pMedium.NUnit = NUnit;

                    pos = 1;
                    pThis.container.updateData(a_params, ref pos);
                    // Media
                    pThis.updateMediumData(a_params, ref pos);
                    //skip data section for Medium n+1
                    pos += 4;
                    //Flow-rate or flow-rate/counter rate calculation
                    if (!pThis.updateFlowCounter(a_params, ref pos, pMode))
                    {
                        IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                        messageBox.Show(CStaticLanguage.rm.getString("STR_WARNING_COUNTER"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
                    }
                    break;
                }
            case TOperatingMode.MODE_FLOW_RATE_COUNTER:
                {
                    pThis.container.extractData(a_params, ref pos);

                    // Media
                    int pRowIndex = a_params[pos].intValue;
                    pos++;
                    CMedium pMedium = pThis.getMedium(pRowIndex);
                    pMedium.ExtractData(a_params, ref pos);
                    double K = a_params[pos].doubleValue;
                    pos++;
                    double N = a_params[pos].doubleValue;
                    pos++;
                    double t = a_params[pos].doubleValue;
                    pos++;
                    TMediumUnit NUnit = (TMediumUnit)a_params[pos].intValue;
                    pos++;

                    // Calculate V
                    // 9.80665 m/s^2 -> CFactor.g
                    // 100 -> CFactor.Hect
                    pThis.container.V = (K * t * CFactor.g) / (CFactor.Hect * N);

                    pMedium.NUnit = NUnit;

                    pos = 1;
                    pThis.container.updateData(a_params, ref pos);
                    // Media
                    pThis.updateMediumData(a_params, ref pos);
                    //skip data section for Medium n+1
                    pos += 4;
                    //Flow-rate or flow-rate/counter rate calculation
                    if (!pThis.updateFlowCounter(a_params, ref pos, pMode))
                    {
                        IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                        messageBox.Show(CStaticLanguage.rm.getString("STR_WARNING_COUNTER"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
                    }
                    break;
                }
            case TOperatingMode.MODE_FILLING_LEVEL: { break; }
            case TOperatingMode.MODE_PRESSURE_DIFF: { break; }
            // Truck mode exists only for the 310 model; it is ignored here, just as filling level
            // and pressure difference are.
            case TOperatingMode.MODE_FILLING_LEVEL_TRUCK: { break; }
        }
        return true;
    }
    // ------------------------------------------------------------------------
    public static CSimpleActionResult PostEdit_Hs(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        return SetData_300(a_params, TSetDataType.SET_HS, a_applicationInfo);
    }
    // ------------------------------------------------------------------------
    public static CSimpleActionResult PostEdit_Hs_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        return SetData_310(a_params, TSetDataType.SET_HS, a_applicationInfo);
    }
    // ------------------------------------------------------------------------
    public static CSimpleActionResult PostEditCounter(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        CObject5006_300 pThis = new CObject5006_300();
        int pos = 0;

        pThis.container.extractData(a_params, ref pos);
        // ExtractMediumData reads every medium block at once, unlike the handlers that read a row
        // index and a single medium.
        pThis.ExtractMediumData(a_params, ref pos);

        pos = 0;

        pThis.container.updateData(a_params, ref pos);

        // Media
        pThis.updateMediumData(a_params, ref pos);

        // The flag is taken before updateFlowCounter moves pos, so it refers to the item after the
        // first slot of the counter section; that slot must exist or the indexer throws.
        bool MyBuild = (a_params[pos+1].parameterFlags == TParameterFlags.DEVICE_BROWSE);

        // A false result with the flag not set suppresses the warning silently; in both cases the
        // method returns true.
        if (!pThis.updateFlowCounter(a_params, ref pos, TOperatingMode.MODE_FLOW_RATE_COUNTER))
        {
            if (MyBuild)
            {
                IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                messageBox.Show(CStaticLanguage.rm.getString("STR_WARNING_COUNTER"), a_applicationInfo.applicationTitle,
                            ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
            }
        }
        return true;
    }
    // ------------------------------------------------------------------------
    public static CSimpleActionResult PostEditCounter_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        CObject5006_310 pThis = new CObject5006_310();
        int pos = 0;

        pThis.container.extractData(a_params, ref pos);
        pThis.ExtractMediumData(a_params, ref pos);

        pos = 0;

        pThis.container.updateData(a_params, ref pos);

        // Media
        pThis.updateMediumData(a_params, ref pos);

        // Evaluated at the same cursor position as in PostEditCounter, before updateFlowCounter
        // advances pos.
        bool MyBuild = a_params[pos + 1].parameterFlags == TParameterFlags.DEVICE_BROWSE;

        if (!pThis.updateFlowCounter(a_params, ref pos, TOperatingMode.MODE_FLOW_RATE_COUNTER))
        {
            if (MyBuild)
            {
                IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                messageBox.Show(CStaticLanguage.rm.getString("STR_WARNING_COUNTER"), a_applicationInfo.applicationTitle,
                            ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
            }
        }
        return true;
    }
    // ------------------------------------------------------------------------
    private static Boolean SetData_200(IList<ITreeItem> a_params, TSetDataType a_Function, IApplicationInfo a_applicationInfo)
    {
        // calculate the container
        CObject5006_200 pThis = new CObject5006_200();
        int pos;
        TOperatingMode pMode = (TOperatingMode)a_params[0].intValue;
        pos = 1;
        pThis.container.extractData(a_params, ref pos);
        string ErrorString = "";
        // setData reports problems through ErrorString as a resource key; an empty string means
        // there is nothing to show.
        pThis.container.setData(a_Function, ref ErrorString);
        // An error only shows a message box; the values are still recalculated and passed back
        // below.
        if (ErrorString != "")
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            // The key gives the heading, and the key with "Desc" appended gives the description;
            // for example, key "E1" also looks up "E1Desc".
            messageBox.Show(CStaticLanguage.rm.getString(ErrorString), CStaticLanguage.rm.getString(ErrorString + "Desc"), a_applicationInfo.applicationTitle,
            [CStaticLanguage.rm.getString("m_ctrlOKButton")], Exclamation, ProviderMessageBoxDefaultButton.Button1, "strMedia6PercentMessageBox", CStaticLanguage.rm.getEntryCollection("strMedia6PercentMessageBox"));
        }
        // rateChanged runs whether or not setData reported an error, so the derived values always
        // match the extracted inputs.
        pThis.container.rateChanged();
        // Other modes skip the characteristic step in this model; no mode is rejected here.
        if ((pMode == TOperatingMode.MODE_FILLING_LEVEL) && !pThis.container.isTypeFromCharacteristic())
        {
            pThis.container.computeCharacteristicFill();
        }

        // calculate the medium
        for (int i = 0; i < 4; i++)
        {
            int pRowIndex = a_params[pos].intValue;
            pos++;
            CMedium pMedium = pThis.getMedium(pRowIndex);
            pMedium.ExtractData(a_params, ref pos);

            double pV = pThis.container.get_vRef(pMedium.getSFactor());
            double pH = pThis.container.get_hRef(pMedium.getSFactor());
            // Each medium is set against reference values computed with its own S factor, so media
            // with different factors get different references from the same container.
            pMedium.setData(a_Function, pV, pH, pThis.container.GetH());
        }
        // Container first, then four medium blocks on the same cursor, matching the read order
        // above.
        pos = 1;
        pThis.container.updateData(a_params, ref pos);
        for (int i = 0; i < 4; i++)
        {
            pThis.updateMediumData(a_params, ref pos);
        }
        return true;
    }
    // ------------------------------------------------------------------------
    private static Boolean SetData_300(IList<ITreeItem> a_params, TSetDataType a_Function, IApplicationInfo a_applicationInfo)
    {
        // calculate the container
        CObject5006_300 pThis = new CObject5006_300();
        int pos;
        TOperatingMode pMode = (TOperatingMode)a_params[0].intValue;
        pos = 1;//skip Operating mode
        pThis.container300.extractData(a_params, ref pos);
        string ErrorString = "";
        pThis.container300.setData(a_Function, ref ErrorString);
        if (ErrorString != "")
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            messageBox.Show(CStaticLanguage.rm.getString(ErrorString), CStaticLanguage.rm.getString(ErrorString + "Desc"), a_applicationInfo.applicationTitle,
            [CStaticLanguage.rm.getString("m_ctrlOKButton")], Exclamation, ProviderMessageBoxDefaultButton.Button1, "strMedia6PercentMessageBox", CStaticLanguage.rm.getEntryCollection("strMedia6PercentMessageBox"));
        }
        // Refreshing the rate before the mode switch means both characteristic computations see
        // the values just set.
        pThis.container300.rateChanged();
        switch (pMode)
        {
            case TOperatingMode.MODE_FILLING_LEVEL:
                {
                    if (!pThis.container300.isTypeFromCharacteristic())
                    {
                        pThis.container300.computeCharacteristicFill();
                    }
                    break;
                }
            case TOperatingMode.MODE_PRESSURE_DIFF:
                {
                    // In pressure-difference mode the characteristic is recomputed every time,
                    // with no isTypeFromCharacteristic check as in filling level.
                    pThis.container300.ComputeCharacteristicDiff();
                    break;
                }
            case TOperatingMode.MODE_FLOW_RATE:
            case TOperatingMode.MODE_FLOW_RATE_COUNTER:
                {
                    break;
                }
            default:
                {
                    // Any other mode, including truck filling, throws here after the error message
                    // but before any medium is recalculated or anything is passed back.
                    throw new Exception("Unknown OperatingMode");
                }
        }

        // calculate the medium
        for (int i = 0; i < 4; i++)
        {
            int pRowIndex = a_params[pos].intValue;
            pos++;
            CMedium300 pMedium = pThis.getMedium300(pRowIndex);
            pMedium.ExtractData(a_params, ref pos);

            double pV = pThis.container300.get_vRef(pMedium.getSFactor());
            double pH = pThis.container300.get_hRef(pMedium.getSFactor());
            // Hs is passed with the height so that the medium calculation can include it, which is
            // why an Hs edit routes through this method.
            pMedium.setData(a_Function, pV, pH, pThis.container300.GetH(), pThis.container300.Hs);
        }
        // The write cursor restarts at slot 1, right after the mode slot, like the read did.
        pos = 1;
        pThis.container300.updateData(a_params, ref pos);
        for (int i = 0; i < 4; i++)
        {
            pThis.updateMediumData(a_params, ref pos);
        }
        return true;
    }
    // ------------------------------------------------------------------------
    private static Boolean SetData_310(IList<ITreeItem> a_params, TSetDataType a_Function, IApplicationInfo a_applicationInfo)
    {
        // calculate the container
        CObject5006_310 pThis = new CObject5006_310();
        int pos = 0;
        TOperatingMode pMode = (TOperatingMode)a_params[pos].intValue;
        pos++;//skip Operating mode
        // maxLoadC and maxLoadH are kept for the truck-mode limit after the media are
        // recalculated.
        double maxLoadC = a_params[pos].doubleValue;
        pos++;//skip max_Load_C
        double maxLoadH = a_params[pos].doubleValue;
        pos++;//skip max_Load_H
        // The container block starts at slot 3 here, after the three header slots.
        pThis.container300.extractData(a_params, ref pos);
        string ErrorString = "";
        pThis.container300.setData(a_Function, ref ErrorString);
        if (ErrorString != "")
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            messageBox.Show(CStaticLanguage.rm.getString(ErrorString), CStaticLanguage.rm.getString(ErrorString + "Desc"), a_applicationInfo.applicationTitle,
            [CStaticLanguage.rm.getString("m_ctrlOKButton")], Exclamation, ProviderMessageBoxDefaultButton.Button1, "strMedia6PercentMessageBox", CStaticLanguage.rm.getEntryCollection("strMedia6PercentMessageBox"));
        }
        pThis.container300.rateChanged();
        switch (pMode)
        {
            case TOperatingMode.MODE_FILLING_LEVEL:
            // Truck filling shares the filling-level characteristic logic; in SetData_300 this
            // mode would throw.
            case TOperatingMode.MODE_FILLING_LEVEL_TRUCK:
                {
                    if (!pThis.container300.isTypeFromCharacteristic())
                    {
                        pThis.container300.computeCharacteristicFill();
                    }
                    break;
                }
            case TOperatingMode.MODE_PRESSURE_DIFF:
                {
                    pThis.container300.ComputeCharacteristicDiff();
                    break;
                }
            case TOperatingMode.MODE_FLOW_RATE:
            case TOperatingMode.MODE_FLOW_RATE_COUNTER:
                {
                    break;
                }
            default:
                {
                    // Reached for any mode value outside the five handled above, before the media
                    // are touched.
                    throw new Exception("Unknown OperatingMode");
                }
        }

        // calculate the medium
        for (int i = 0; i < 4; i++)
        {
            int pRowIndex = a_params[pos].intValue;
            pos++;
            CMedium310 pMedium = pThis.getMedium310(pRowIndex);
            pMedium.ExtractData(a_params, ref pos);

            double pV = pThis.container300.get_vRef(pMedium.getSFactor());
            double pH = pThis.container300.get_hRef(pMedium.getSFactor());
            pMedium.setData(a_Function, pV, pH, pThis.container300.GetH(), pThis.container300.Hs);
        }
        // The cursor is rebuilt to slot 3 so that updateData writes where extractData read.
        pos = 0;
        pos++;//skip Op-Mode
        pos++;//skip maxLoadC
        pos++;//skip maxLoadH
        pThis.container300.updateData(a_params, ref pos);
        // Media are addressed by the numbers 1 to 4 here, not by the row indices read in the first
        // loop. limitInPercent is assigned before updateMediumData so that the limit goes back
        // with each medium.
        for (int count = 1; count <= 4; count++)
        {
            var medium = pThis.getMedium310(count);
            if (pMode == TOperatingMode.MODE_FILLING_LEVEL_TRUCK)
            {
                // Example: V = 3 and an S factor of 1.5 give 3 * 3.375 = 10.125.
                double totalVolume = pThis.container300.V * medium.getSFactor() * medium.getSFactor() * medium.getSFactor();
                // Example: maxLoadC = 10 and maxLoadH = 2 pass a difference of 8, together with
                // the container's percentage limit.
                medium.limitInPercent = medium.calculatelimitInPercent((maxLoadC - maxLoadH), totalVolume, pThis.container.limitVolumeInPercent);
            }
            else
            {
                // Outside truck mode every medium inherits the container's percentage directly,
                // whereas Set_SFactor_310 uses a fixed 100.
                medium.limitInPercent = pThis.container.limitVolumeInPercent;
            }
            // Media
            pThis.updateMediumData(a_params, ref pos);
        }
        return true;
    }
    // ------------------------------------------------------------------------
    public static string GetRange_R(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        string s;
        TContainerBottom pContainerBottom = (TContainerBottom)a_params[0].intValue;
        double ab = a_params[1].doubleValue;
        double pVReferenz = a_params[2].doubleValue;
        switch (pContainerBottom)
        {
            case TContainerBottom.TRIANGLE_BOTTOM:
            case TContainerBottom.TRIANGLE_BOTTOM_PRESS:
            {
                    // Both triangle-bottom variants use half of ab as the lower bound.
                    s = (ab / 2.0D).ToString(CultureInfo.InvariantCulture);
                    break;
            }
            default:
            {
                    s = "0";
                    break;
            }
        }
        // The upper bound is always the reference value, even when it is smaller than the lower
        // bound.
        s = s + ".." + pVReferenz.ToString(CultureInfo.InvariantCulture);
        return s;
    }
    // ------------------------------------------------------------------------
    public static string GetRange_FillingLimit(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        double value = a_params[0].doubleValue;
        bool flag = (a_params[1].intValue != 0);
        double upperLimit = a_params[2].doubleValue;
        double upperBound = flag ? 100.0 : upperLimit;
        return (value + 1.0).ToString(CultureInfo.InvariantCulture) + ".." + upperBound.ToString(CultureInfo.InvariantCulture);
    }
    // ------------------------------------------------------------------------
    public static string GetRange_FillingLimit_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        double value = a_params[0].doubleValue;
        bool flag = (a_params[1].intValue != 0);
        double firstUpperLimit = a_params[2].doubleValue;
        double secondUpperLimit = a_params[3].doubleValue;
        double upperBound = flag ? 100.0 : firstUpperLimit;
        // The second limit applies only when the flag is zero and it is the smaller of the two; a
        // set flag always yields 100.
        if (flag == false && secondUpperLimit < firstUpperLimit)
        {
            upperBound = secondUpperLimit;
        }
        return (value + 1.0).ToString(CultureInfo.InvariantCulture) + ".." + upperBound.ToString(CultureInfo.InvariantCulture);
    }
    // ------------------------------------------------------------------------
    public static string GetDefault_Hmax(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        CObject5006_200 pThis = new CObject5006_200();
        int parametersToCheck = a_params[0].intValue;
        int pos = 1;
        pThis.container.extractData(a_params, ref pos);
        pThis.container.limitVolumeInPercent = parametersToCheck;
        // rateChanged must follow the percentage assignment, or Hmark would still reflect the
        // extracted state.
        pThis.container.rateChanged();
        return pThis.container.Hmark.ToString("0.000", CultureInfo.InvariantCulture);
    }
    // ------------------------------------------------------------------------
    public static string GetDefault_Hmax_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        CObject5006_300 pThis = new CObject5006_300();
        int parametersToCheck = a_params[0].intValue;
        int pos = 1;
        pThis.container.extractData(a_params, ref pos);
        pThis.container.limitVolumeInPercent = parametersToCheck;
        pThis.container.rateChanged();
        return pThis.container.Hmark.ToString("0.000", CultureInfo.InvariantCulture);
    }
    // ------------------------------------------------------------------------
    public static string GetDefault_Vmax(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        CObject5006_200 pThis = new CObject5006_200();
        int parametersToCheck = a_params[0].intValue;
        int pos = 1;
        pThis.container.extractData(a_params, ref pos);
        pThis.container.limitVolumeInPercent = parametersToCheck;
        pThis.container.rateChanged();
        return pThis.container.Vmark.ToString("0.000", CultureInfo.InvariantCulture);
    }
    // ------------------------------------------------------------------------
    public static string GetDefault_Vmax_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        CObject5006_300 pThis = new CObject5006_300();
        int parametersToCheck = a_params[0].intValue;
        int pos = 1;
        pThis.container.extractData(a_params, ref pos);
        pThis.container.limitVolumeInPercent = parametersToCheck;
        pThis.container.rateChanged();
        return pThis.container.Vmark.ToString("0.000", CultureInfo.InvariantCulture);
    }
    // ------------------------------------------------------------------------
    public static string GetRange_Hmax(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        CObject5006_200 pThis = new CObject5006_200();
        int FillingLimit = a_params[0].intValue;
        int GasVolumeLimit = a_params[1].intValue;
        int pos = 2;
        pThis.container.extractData(a_params, ref pos);
        double lowerBound = 0.0;
        if (FillingLimit > 0)
        {
            pThis.container.limitVolumeInPercent = FillingLimit;
            pThis.container.rateChanged();
            // Read straight after this rateChanged, because the gas-volume step below overwrites
            // limitVolumeInPercent and recomputes Hmark.
            lowerBound = pThis.container.Hmark;
        }
        // GetH is taken before the second rateChanged, so the full height serves as the fallback
        // upper bound.
        double upperBound = pThis.container.GetH();
        if (GasVolumeLimit < 100)
        {
            pThis.container.limitVolumeInPercent = GasVolumeLimit;
            pThis.container.rateChanged();
            upperBound = pThis.container.Hmark;
        }
        return lowerBound.ToString(CultureInfo.InvariantCulture) + ".." + upperBound.ToString(CultureInfo.InvariantCulture);
    }
    // ------------------------------------------------------------------------
    public static string GetRange_Hmax_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        CObject5006_300 pThis = new CObject5006_300();
        int FillingLimit = a_params[0].intValue;
        int GasVolumeLimit = a_params[1].intValue;
        int pos = 2;
        pThis.container.extractData(a_params, ref pos);
        double lowerBound = 0.0;
        if (FillingLimit > 0)
        {
            pThis.container.limitVolumeInPercent = FillingLimit;
            pThis.container.rateChanged();
            lowerBound = pThis.container.Hmark;
        }
        double upperBound = pThis.container.GetH();
        if (GasVolumeLimit < 100)
        {
            pThis.container.limitVolumeInPercent = GasVolumeLimit;
            pThis.container.rateChanged();
            upperBound = pThis.container.Hmark;
        }
        return lowerBound.ToString(CultureInfo.InvariantCulture) + ".." + upperBound.ToString(CultureInfo.InvariantCulture);
    }
    // ------------------------------------------------------------------------
    public static string GetRange_Vmax(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        CObject5006_200 pThis = new CObject5006_200();
        int FillingLimit = a_params[0].intValue;
        int GasVolumeLimit = a_params[1].intValue;
        int pos = 2;
        pThis.container.extractData(a_params, ref pos);
        double lowerBound = 0.0;
        if (FillingLimit > 0)
        {
            pThis.container.limitVolumeInPercent = FillingLimit;
            pThis.container.rateChanged();
            lowerBound = pThis.container.Vmark;
        }
        // The container's total volume is the upper bound unless the gas-volume limit is below
        // 100.
        double upperBound = pThis.container.V;
        if (GasVolumeLimit < 100)
        {
            pThis.container.limitVolumeInPercent = GasVolumeLimit;
            pThis.container.rateChanged();
            upperBound = pThis.container.Vmark;
        }
        return lowerBound.ToString(CultureInfo.InvariantCulture) + ".." + upperBound.ToString(CultureInfo.InvariantCulture);
    }
    // ------------------------------------------------------------------------
    public static string GetRange_Vmax_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        CObject5006_300 pThis = new CObject5006_300();
        int FillingLimit = a_params[0].intValue;
        int GasVolumeLimit = a_params[1].intValue;
        int pos = 2;
        pThis.container.extractData(a_params, ref pos);
        double lowerBound = 0.0;
        if (FillingLimit > 0)
        {
            pThis.container.limitVolumeInPercent = FillingLimit;
            pThis.container.rateChanged();
            lowerBound = pThis.container.Vmark;
        }
        double upperBound = pThis.container.V;
        if (GasVolumeLimit < 100)
        {
            pThis.container.limitVolumeInPercent = GasVolumeLimit;
            pThis.container.rateChanged();
            upperBound = pThis.container.Vmark;
        }
        return lowerBound.ToString(CultureInfo.InvariantCulture) + ".." + upperBound.ToString(CultureInfo.InvariantCulture);
    }
    // ------------------------------------------------------------------------
    public static string GetRange_Counter(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
        int pos = 0;
        CObject5006_300 pThis = new CObject5006_300();
        // The container block starts at slot 0, followed by all medium data read through
        // ExtractMediumData.
        pThis.container.extractData(a_params, ref pos);
        pThis.ExtractMediumData(a_params, ref pos);
        double counterValue;
        string a_range;
        int i;
        a_range = "";
        // Only medium 1 feeds the calculation, both for the rate and for the unit test below.
        double g = pThis.GetMCN(1);
        counterValue = 0;
        // For a positive g the quotient falls as i rises, so the accepted exponents always form a
        // run ending at 6. A g of 0 or less accepts all eleven exponents, and a very large g can
        // leave the string empty.
        for (i = -4; i <= 6; i++)
        {
            double p = Math.Pow(10, i);
            // base unit m3/s(i.e. V)
            if ((int)(((CMedium)pThis.getMedium(1)).NUnit) < (int)TMediumUnit.MEDIUMUNIT_LITRE_MINUTE)
            {
                counterValue = g / p / 3600;
            }
            // base unit litre/min(i.e. V)
            else
            {
                counterValue = g / p / 60;
            }
            // The limit of 2 includes equality, so a quotient of exactly 2 is kept.
            if (counterValue <= 2)
            {
                string pString;
                pString = i.ToString();
                // The separator goes in only between entries, so there is never a leading or
                // trailing semicolon.
                if (a_range.Length > 0)
                {
                    a_range = a_range + ";";
                }
                a_range += pString;

            }
        }
        return a_range;
    }
}
// End of class CMain
// ---------------------------------------------------------------------------
}
// End of namespace IXRIRIO.Trovis5006_TV4
