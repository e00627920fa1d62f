using System;
using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.TrovisLogic.Services;
using IXRIRIO.Trovis5007_TV4.ViewModels;
using IXRIRIO.Trovis5007_TV4.Views;
using System.Windows;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.Trovis5007_TV4.UserDatabase;
using IXRIRIO.Trovis5007_TV4.Containers;
using System.Windows.Controls;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis5007_TV4
{
    /// <summary>
    /// Class for global action handlers.
    /// </summary>
    public class CMain
    {
        #region Methods

        /// <summary>
        /// Determines the permissible container level for the given volume.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <returns>The permissible height.</returns>
        public static string determinePermissibleContainerLevelForVolume(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo)
        {
            // The language is set before any factory or container call so that texts produced
            // while building the container come out in the requested language.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            Int32 parametersUsed = 0;
            // parametersUsed is a running cursor into a_parameters: each factory call reads its
            // own block and advances it, so the container, characteristic and final volume value
            // must be read in exactly this order.
            CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref parametersUsed, EKnownParameters.VOLUME);
            CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref parametersUsed);
            // The container needs the characteristic's grid points before isValid or
            // getLevelForVolume can be evaluated.
            container.init(characteristic.gridPoints);

            // For an invalid container no level can be interpolated, so a fallback is computed
            // straight from fixed parameter slots instead of the cursor.
            if (!container.isValid)
            {
                // Slot 6 is divided by 1000 and slot 11 by 100, and the product is divided by 100
                // again; for example 5000 and 8000 give 5.0 * 80 / 100 = 4.0.
                double gridH = a_parameters[6].doubleValue / 1000.0;
                double fillingLevelMax = a_parameters[11].doubleValue / 100;

                // Invariant formatting keeps the decimal point independent of the UI culture, so
                // the returned string parses the same everywhere.
                return ((gridH * fillingLevelMax) / 100).ToString(NumberFormatInfo.InvariantInfo);
            }

            // After both factory calls the cursor points at the volume value, which must therefore
            // follow the characteristic block directly.
            return container.getLevelForVolume(a_parameters[parametersUsed].doubleValue).ToString(NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Draws a container.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        public static void drawContainer(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            Image imageElement = CContainerDrawing.drawContainerImage(a_parameters, a_applicationInfo);
            // The drawn image is not returned; it is handed to the host under the "guiElement"
            // key, so the host must read that key after this call.
            imageElement.Margin = new Thickness(5.0);
            a_applicationInfo.setAdditionalValue("guiElement", imageElement);
        }

        /// <summary>
        /// Updates the container data.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateContainerData(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // Slot 0 acts as a guard flag: any non-zero value aborts the update and reports
            // failure, and the real data starts at slot 1.
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            // The known parameter passed here selects which value the factory derives; this
            // handler and updateContainerDataByDiameter both pass PermissibleHeight.
            CMediaFactory.updateContainerData(a_parameters, a_applicationInfo, EKnownParameters.DIAMETER_HEIGHT, parameters);
            return true;
        }

        /// <summary>
        /// Updates the container data by diameter.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateContainerDataByDiameter(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            CMediaFactory.updateContainerData(a_parameters, a_applicationInfo, EKnownParameters.DIAMETER_HEIGHT, parameters);
            return true;
        }

        /// <summary>
        /// Updates the container data by height.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateContainerDataByHeight(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            // Unlike the diameter variant, a height change has PermissibleDiameter derived.
            CMediaFactory.updateContainerData(a_parameters, a_applicationInfo, EKnownParameters.HEIGHT, parameters);
            return true;
        }

        /// <summary>
        /// Updates the container data by permissible filling level.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateContainerDataByPermissibleFillingLevel(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            // The permissible variants differ only in which of filling level, height or volume is
            // taken as the given value.
            CMediaFactory.updateContainerDataByPermissibleValue(a_parameters, a_applicationInfo, EPermissibleParameter.FILLING_LEVEL_CHANGED, parameters);
            return true;
        }

        /// <summary>
        /// Updates the container data by permissible height.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateContainerDataByPermissibleHeight(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            CMediaFactory.updateContainerDataByPermissibleValue(a_parameters, a_applicationInfo, EPermissibleParameter.HEIGHT_CHANGED, parameters);
            return true;
        }

        /// <summary>
        /// Updates the container data by permissible volume.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateContainerDataByPermissibleVolume(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            CMediaFactory.updateContainerDataByPermissibleValue(a_parameters, a_applicationInfo, EPermissibleParameter.VOLUME_CHANGED, parameters);
            return true;
        }

        /// <summary>
        /// Updates the container data by volume.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateContainerDataByVolume(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            CMediaFactory.updateContainerData(a_parameters, a_applicationInfo, EKnownParameters.VOLUME, parameters);
            return true;
        }

        /// <summary>
        /// Updates the media data.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateMediumData(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            // The medium flag tells the factory which input changed, and so which medium values it
            // recomputes.
            CMediaFactory.updateMediumData(a_parameters, a_applicationInfo, EMediumFlags.NONE, parameters);
            return true;
        }

        /// <summary>
        /// Updates the medium data by reference end value.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateMediumDataByReferenceEndValue(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            CMediaFactory.updateMediumData(a_parameters, a_applicationInfo, EMediumFlags.REFERENCE_END_VALUE_CHANGED, parameters);
            return true;
        }

        /// <summary>
        /// Updates the medium data by mixed density.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateMediumDataByMixedDensity(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            CMediaFactory.updateMediumData(a_parameters, a_applicationInfo, EMediumFlags.MIXED_DENSITY_CHANGED, parameters);
            return true;
        }

        /// <summary>
        /// Updates the medium data by gas column correction type for upper and lower part.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateMediumDataByGasColumnCorrection(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            CMediaFactory.updateMediumData(a_parameters, a_applicationInfo, EMediumFlags.GAS_COLUMN_CORRECTION_CHANGED, parameters);
            return true;
        }

        /// <summary>
        /// Updates the medium data by nominal capacity type.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateMediumDataByNominalCapacityType(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            if (a_parameters[parameters].intValue != 0)
            {
                return false;
            }

            parameters++;
            CMediaFactory.updateMediumData(a_parameters, a_applicationInfo, EMediumFlags.NOMINAL_CAPACITY_TYPE_CHANGED, parameters);
            return true;
        }

        /// <summary>
        /// Shows the fill level table.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleEditActionResult showFillLevelTable(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            Int32 parametersUsed = 0;
            // The cursor order container, characteristic, container system, medium must match the
            // parameter layout, since each call continues where the previous one stopped.
            CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref parametersUsed);
            CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref parametersUsed);
            CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref parametersUsed);
            CMedium medium = CMediaFactory.createMediumFromData(a_parameters, ref parametersUsed, EMediumFlags.MIXED_DENSITY_CHANGED);

            // The container is initialised before the medium because medium.init takes the
            // container.
            container.init(characteristic.gridPoints);
            medium.init(container, containerSystem);

            Double permissibleHeight = container.permissibleHeight;

            var dialog = new CFillLevelTableWindow(container,
                                                   medium,
                                                   containerSystem,
                                                   characteristic,
                                                   permissibleHeight);

            dialog.Owner = (Application.Current.MainWindow);
            // containerHs is set after construction and before ShowDialog, so the dialog receives
            // it only by this property.
            dialog.containerHs = container.measuringLineHeight;

            bool? result = dialog.ShowDialog();
            // The dialog result is not used; showing the table always reports success.
            return true;
        }

        /// <summary>
        /// Updates all media data.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the operation.</returns>
        public static CSimpleActionResult updateAllMediaData(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            Int32 parameters = 0;
            // Unlike the single update handlers, a non-zero guard here returns success and simply
            // skips the recalculation.
            if (a_parameters[parameters].intValue != 0)
            {
                return true;
            }

            parameters++;
            Int32 parametersUsed = parameters;
            CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref parametersUsed);
            CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref parametersUsed);
            CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref parametersUsed);
            container.init(characteristic.gridPoints);
            // The characteristic is initialised from the already initialised container, so these
            // two init calls cannot be swapped.
            characteristic.init(container, 1000);

            CMedium medium = CMediaFactory.createMediumFromData(a_parameters, ref parametersUsed, EMediumFlags.NONE);
            medium.init(container, containerSystem);

            // The cursor is reset to 1, skipping the guard slot, so the extract calls write the
            // recomputed values back into the same slots the create calls read, in the same order.
            parametersUsed = 0;
            parametersUsed++;
            CMediaFactory.extractDataFromContainer(container, a_parameters, ref parametersUsed);
            CMediaFactory.extractDataFromCharacteristic(characteristic, a_parameters, ref parametersUsed);
            CMediaFactory.extractDataFromContainerSystem(containerSystem, a_parameters, ref parametersUsed);
            CMediaFactory.extractDataFromMedium(medium, a_parameters, ref parametersUsed);
            return true;
        }

        /// <summary>
        /// Media parameter checker.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the media parameter check.</returns>
        public static CSimpleEditActionResult mediaParameterCheck(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // Do not perform a media parameter check in special cases.
            if (Application.Current == null)
            {
                return true;
            }

            // Do not perform a media parameter check in special cases.
            if (a_parameters.Count == 1 &&
                string.IsNullOrWhiteSpace(a_parameters[0].Value))
            {
                return true;
            }

            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            // Slot 0 selects the mode: 0 and 1 open the overview window, and any other value shows
            // a warning and fails the check.
            switch (a_parameters[0].intValue)
            {
                case 0:
                case 1:
                    COverviewWindowViewModel viewModel = new COverviewWindowViewModel(a_applicationInfo,
                                                                                      a_parameters);
                    COverviewWindowView overViewWindow = new COverviewWindowView(a_applicationInfo)
                    {
                        DataContext = viewModel,
                        Icon = Application.Current.MainWindow.Icon,
                        Owner = Application.Current.MainWindow
                    };

                    // The view model cannot close the view itself, so its closing event is routed
                    // to the window here.
                    viewModel.OnClosing += (s, e) =>
                    {
                        overViewWindow.Close();
                    };

                    // The nullable dialog result is converted straight into the action result.
                    return (CSimpleEditActionResult)overViewWindow.ShowDialog();

                default:
                    IMessageBoxProvider messageProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                    messageProvider.Show(CMediaResources.languageStrings.get_LanguageString("STR_MSG_6"),
                                         a_applicationInfo.applicationTitle,
                                         ProviderMessageBoxButtons.OK,
                                         ProviderMessageBoxIcon.Warning,
                                         ProviderMessageBoxDefaultButton.Button1);
                    return false;
            }
        }

        /// <summary>
        /// Begin of measuring range evaluation dialog.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the dialog.</returns>
        public static CSimpleEditActionResult ShowMeasuringRangeDialog(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // Do not open the dialog in special cases.
            if (Application.Current == null)
            {
                return true;
            }

            // Do not open the dialog in special cases.
            if (a_parameters.Count == 1 &&
                string.IsNullOrWhiteSpace(a_parameters[0].Value))
            {
                return true;
            }

            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            Int32 tankType = a_parameters[0].intValue;
            switch (tankType)
            {
                case 0:
                    // Open the dialog for a pressure tank.
                    using (CTrovisCommunicationService service = new CTrovisCommunicationService(a_applicationInfo))
                    {
                        CFillingLevelEvaluationDialogViewModel viewModel = new CFillingLevelEvaluationDialogViewModel(service,
                                                                                                                      a_parameters);
                        CFillingLevelEvaluationDialogView measuringRangeDialogView = new CFillingLevelEvaluationDialogView()
                        {
                            DataContext = viewModel,
                            Icon = Application.Current.MainWindow.Icon,
                            Owner = Application.Current.MainWindow
                        };
                                               
                        return (CSimpleEditActionResult)measuringRangeDialogView.ShowDialog();
                    }

                case 1:
                    // Open the dialog for a non pressure tank.
                    using (CTrovisCommunicationService service = new CTrovisCommunicationService(a_applicationInfo))
                    {
                        CDifferentialPressureEvaluationDialogViewModel viewModel = new CDifferentialPressureEvaluationDialogViewModel(service,
                                                                                                                                      a_parameters);
                        CDifferentialPressureEvaluationDialogView differentialPressureDialogView = new CDifferentialPressureEvaluationDialogView()
                        {
                            DataContext = viewModel,
                            Icon = Application.Current.MainWindow.Icon,
                            Owner = Application.Current.MainWindow
                        };

                        return (CSimpleEditActionResult)differentialPressureDialogView.ShowDialog();
                    }

                default:
                    return false;
            }
        }

        /// <summary>
        /// Density correction.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns>The success of the density correction.</returns>
        public static CSimpleEditActionResult DensityCorrection(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            // In online mode the densities are left untouched and the action still reports
            // success.
            if (remoteControl.isOnlineMode)
            {
                return true;
            }

            // Slots 0 and 7 are turned into flags that are true when the value is 0, and slots 8,
            // 12 and 13 are cast to enums; the other slots pass through as integers.
            CDensityCalculation densityCalculation = new CDensityCalculation(a_parameters[0].intValue == 0,                                                         
                                                                             a_parameters[1].intValue,
                                                                             a_parameters[2].intValue,
                                                                             a_parameters[3].intValue,
                                                                             a_parameters[4].intValue,
                                                                             a_parameters[5].intValue,
                                                                             a_parameters[6].intValue,
                                                                             a_parameters[7].intValue == 0,
                                                                             (EDensityMedium)a_parameters[8].intValue,
                                                                             a_parameters[9].intValue,
                                                                             a_parameters[10].intValue,
                                                                             a_parameters[11].intValue,
                                                                             (EGasColumnCorrection)a_parameters[12].intValue,
                                                                             (EGasColumnCorrection)a_parameters[13].intValue,
                                                                             a_parameters[14].intValue,
                                                                             a_parameters[15].intValue);
            densityCalculation.CalculateDensities();

            // Only slots 1, 3 and 5 are overwritten with the calculated densities; all other
            // inputs stay as entered.
            a_parameters[1].intValue = densityCalculation.LiquidDensity;
            a_parameters[3].intValue = densityCalculation.TankDensity;
            a_parameters[5].intValue = densityCalculation.MeasuringPipeDensity;

            return true;
        }

        /// <summary>
        /// Compares the object group.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <returns>The results of the comparison.</returns>
        /// <exception cref="System.ArgumentException"></exception>
        public static string CompareObjectGroup(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo)
        {
            // Four items are needed: the two parameters to compare and the two result values.
            if (a_parameters.Count < 4)
            {
                throw new ArgumentException();
            }

            // These casts throw if either item is not a CBaseParameter.
            CBaseParameter baseParameter0 = (CBaseParameter)a_parameters[0];
            CBaseParameter baseParameter1 = (CBaseParameter)a_parameters[1];
            if (baseParameter0.objectParameterLink.groupName == baseParameter1.objectParameterLink.groupName)
            {
                return a_parameters[2].Value;
            }
            else
            {
                return a_parameters[3].Value;
            }
        }

        #endregion
    } // CMain
}
