using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped level meter modules: their databases name the hooks of 039 (over the tank and
    /// medium logic of 016) and of 038, and the framework's database calls them when a value is
    /// edited or a default is worked out.
    /// </summary>
    public class LevelMeterTests : IDisposable
    {
        private static readonly string s_strModules = Path.Combine(AppContext.BaseDirectory, "Modules", "Level");
        private readonly List<string> m_files = new List<string>();

        public void Dispose()
        {
            m_files.ForEach(File.Delete);
        }

        /// <summary>
        /// Plays the program's remote control: only its online mode is asked.
        /// </summary>
        public class CRemoteControl : DispatchProxy
        {
            public bool online;

            protected override object Invoke(MethodInfo a_method, object[] a_args)
            {
                return a_method.Name == "get_isOnlineMode" ? online : null;
            }
        }

        private static CBaseDatabase load(string a_strModule)
        {
            CBaseDatabase database = new CBaseDatabase();
            database.language = "eng";
            database.loadDatabase(Path.Combine(s_strModules, a_strModule, a_strModule + ".xml"));
            database.loadDefaults();
            return database;
        }

        private static void edit(CBaseDatabase a_database, int a_nId, double a_dValue)
        {
            a_database.getParameter(a_nId).doubleValue = a_dValue;
            Assert.True(a_database.getParameter(a_nId).postEdit(new List<IDelayedOperation>()));
        }

        private static double d(CBaseDatabase a_database, int a_nId)
        {
            return a_database.getParameter(a_nId).doubleValue;
        }

        [Fact]
        public void anUprightTanksVolumeFollowsItsSizeAndItsPermissibleLevelFollowsAVolume()
        {
            CBaseDatabase db = load("Trovis5007");

            edit(db, 15, 2000); // diameter (mm); height 5000 mm
            Assert.Equal(Math.PI * 5, d(db, 17), 3);
            // the characteristic: ten points evenly up the tank, scaled by 100000
            Assert.Equal(5.0 / 9 * 100000, d(db, 33), 0);
            Assert.Equal(Math.PI * 5 / 9 * 100000, d(db, 34), 0);

            edit(db, 20, Math.PI * 5 / 2); // half the volume
            Assert.Equal(2.5, d(db, 19), 3);
            Assert.Equal(5000, d(db, 21), 0); // 50 % in hundredths

            db.getParameter(120).loadDefault(); // the level of the permissible volume
            Assert.Equal(2.5, d(db, 120), 3);
        }

        [Fact]
        public void aHorizontalTanksLevelIsSolvedAcrossItsDiameter()
        {
            CBaseDatabase db = load("Trovis5007");
            db.getParameter(11).intValue = 1; // horizontal cylinder
            edit(db, 15, 2000);

            edit(db, 20, Math.PI * 5 / 2);
            Assert.Equal(1.0, d(db, 19), 3); // half full at half the diameter
        }

        /// <summary>
        /// A lying tank whose ends do not fit its length gets its characteristic from the
        /// percentage table, which runs up its diameter.
        /// </summary>
        [Fact]
        public void anInvalidHorizontalTanksCharacteristicRunsUpItsDiameter()
        {
            CBaseDatabase db = load("Trovis5007");
            db.getParameter(11).intValue = 1; // horizontal cylinder
            db.getParameter(12).intValue = 1; // dished ends

            edit(db, 16, 500); // shorter than its two ends

            Assert.Equal(2 * 100000, d(db, 49), 0); // the tenth point: the diameter of 2 m
        }

        [Fact]
        public void theMediumsCapacityIsItsLiquidVolumeAsStandardGas()
        {
            CBaseDatabase db = load("Trovis5007");
            edit(db, 15, 2000);
            db.getParameter(84).intValue = 0; // no pressure data

            edit(db, 73, 8080000); // liquid nitrogen 808 kg/m³; standard gas 1.25 kg/m³

            Assert.Equal(Math.PI * 5 * 808 / 1.25, d(db, 89), 1); // Nm³
            Assert.Equal(0, db.getParameter(84).intValue); // the pressure data switch stays
            Assert.True(d(db, 93) > d(db, 92)); // the full tank measures more than the empty one
        }

        [Fact]
        public void theDensityCorrectionWorksOfflineOnly()
        {
            CBaseDatabase db = load("Trovis5007");
            CRemoteControl remote = (CRemoteControl)(object)DispatchProxy.Create<IApplicationRemoteControl, CRemoteControl>();
            db.setAdditionalValue("ApplicationRemoteControl", remote);

            remote.online = true;
            edit(db, 109, 6013); // 5 bar over the atmosphere
            Assert.Equal(0, d(db, 101));

            remote.online = false;
            edit(db, 109, 6013);
            Assert.True(d(db, 101) > 0);
            Assert.True(d(db, 101) > d(db, 103)); // the liquid is denser than its gas
        }

        [Fact]
        public void theTankDensityFollowsItsOwnFactor()
        {
            CBaseDatabase db = load("Trovis5007");
            db.setAdditionalValue("ApplicationRemoteControl", DispatchProxy.Create<IApplicationRemoteControl, CRemoteControl>());
            edit(db, 109, 6013);
            double dTankDensity = d(db, 103);

            db.getParameter(104).intValue = 50; // the tank density factor, the liquid's stays 100
            edit(db, 109, 6013);

            Assert.Equal(dTankDensity / 2, d(db, 103), 0);
            Assert.Equal(70764, d(db, 101)); // the liquid density keeps its factor
        }

        [Fact]
        public void the5006RecalculatesItsTankFromTheDiameter()
        {
            CBaseDatabase db = load("Trovis5006");
            db.getParameter(19).intValue = 2; // the volume follows the size

            edit(db, 12, 2); // diameter 2 m, length 7 m, basket arch ends

            Assert.Equal(20.925, d(db, 15), 3); // as the 5006 works it out for its defaults
            Assert.Equal(7, d(db, 14), 3);
            Assert.Equal(d(db, 15), d(db, 61), 6); // the top of the characteristic is the full tank
        }

        [Fact]
        public void the5006Version300CountsTheHeightBelowTheTank()
        {
            CBaseDatabase db = new CBaseDatabase();
            db.loadDatabase(Path.Combine(s_strModules, "Trovis5006", "Trovis5006.xml"), 300);
            db.loadDefaults();
            db.getParameter(1019).intValue = 2;
            db.getParameter(1065).doubleValue = 0.5; // Hs

            edit(db, 1012, 2);

            Assert.Equal(20.925, d(db, 1015), 3);
            Assert.Equal(7.5, d(db, 1014), 3); // the tank's height and Hs
            Assert.Equal(0.5, d(db, 1065), 3);
        }

        [Fact]
        public void the5006Version310LimitsATrucksMediaByItsPayload()
        {
            CBaseDatabase db = new CBaseDatabase();
            db.loadDatabase(Path.Combine(s_strModules, "Trovis5006", "Trovis5006.xml"), 310);
            db.loadDefaults();
            db.getParameter(2001).intValue = 4; // filling level of a truck
            db.getParameter(2003).doubleValue = 10000; // vehicle weight (kg)

            edit(db, 2002, 20000); // permissible total weight: 10 t payload

            // argon (1393.957 kg/m³) in the 20.925 m³ tank: 10 t fill 34 %
            Assert.Equal(34, db.getParameter(2226).intValue);
        }

        private static CBaseDatabase load5006(int a_nVersion)
        {
            CBaseDatabase database = new CBaseDatabase();
            database.loadDatabase(Path.Combine(s_strModules, "Trovis5006", "Trovis5006.xml"), a_nVersion);
            database.loadDefaults();
            return database;
        }

        [Fact]
        public void the5006RecalculatesAMediumWhoseLiquidDensityIsEdited()
        {
            CBaseDatabase db = load5006(310);

            edit(db, 2233, 1000); // oxygen, medium 2: 1000 kg/m³ liquid, 1.337 kg/m³ standard gas

            Assert.Equal(20.925 * 1000 / 1.337, d(db, 2247), 3); // its maximum nominal capacity (m³)
            Assert.Equal(1000.0 * 90 / 95, d(db, 2244), 3); // its mixed density at 90 % of the tank's 95 %
            Assert.Equal(0, d(db, 2217)); // argon, medium 1, is left as it was
        }

        /// <summary>
        /// The permissible height and volume default to the tank's filling limit, and the height
        /// may reach up to the tank's 97 %.
        /// </summary>
        [Fact]
        public void the5006sPermissibleHeightAndVolumeFollowTheTank()
        {
            CBaseDatabase db = load5006(310);
            db.getParameter(2019).intValue = 2; // the volume follows the size
            edit(db, 2012, 2.4);

            db.getParameter(2017).loadDefault();
            Assert.Equal(0.95 * d(db, 2015), d(db, 2017), 3);
            CValueParameter height = (CValueParameter)db.getParameter(2016);
            double dMax = height.maxValue;
            Assert.Equal(0, height.minValue);
            db.getParameter(2022).doubleValue = 97;
            height.loadDefault();
            Assert.Equal(dMax, d(db, 2016), 3); // the default hook answers to the mm
            Assert.True(dMax < d(db, 2014));
            Assert.Throws<ArgumentException>(() => height.setProcessed((dMax + 0.01).ToString(CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void the5006ShowsTheShrinkFactorAsAShrinkageOnRequest()
        {
            CBaseDatabase db = load5006(310);
            CBaseParameter factor = db.getParameter(2216);
            db.getParameter(320).intValue = 1; // the view of shrinkage in 1e-5

            factor.setProcessed("75000");

            Assert.Equal(0.25, factor.doubleValue, 6);
            Assert.Equal("75000", factor.getProcessed());
        }

        /// <summary>
        /// 038's windows read their texts from the file its static language names, found beside
        /// the program: the window titles, the texts their XAML leaves empty and the messages.
        /// </summary>
        [Fact]
        public void the5006sWindowsFindTheirTexts()
        {
            CBaseLanguageResourceManager texts = new CBaseLanguageResourceManager("Trovis5006_TV4_Languages.xml");
            texts.setLanguage("eng");

            Assert.Equal("Transducer test", texts.getString("CTestWindow.Title"));
            Assert.Equal("Label", texts.getString("m_ctrlTankDataLabelTextBlock.Text"));
            Assert.Equal("Basket arch head", texts.getString("strBottom2"));
            Assert.Equal("The entry 'T1' exists already. Overwrite it?", texts.getString("strDataOverwrite").Replace("$DBITEMNAME$", "T1"));
        }

        [Fact]
        public void aUserDatabaseKeepsItsTanksAndMedia()
        {
            CUserDatabaseFile file = new CUserDatabaseFile();
            CUserDatabaseTankInfo tank = new CUserDatabaseTankInfo { label = "T1", angle = 90, diameter = 2, length = 5, fillingLimit = 95, bottomShape = EContainerBottomShape.DISHED_END, mediaId = "N2", totalVolume = 15.7 };
            CUserDatabaseMediumInfo medium = new CUserDatabaseMediumInfo { gas = "N2", mediaId = "N2", manufacturer = "M", fluidDensity = 808, standardGasDensity = 1.25, shrinkFactor = 1 };
            file.addTankInfo(tank);
            file.addTankInfo(tank); // a second copy is dropped
            file.addMediumInfo(medium);
            string strFile = Path.Combine(Path.GetTempPath(), "LevelMeterTests" + Guid.NewGuid().ToString("N") + ".xml");
            m_files.Add(strFile);

            file.Save(strFile);
            CUserDatabaseFile loaded = CUserDatabaseFile.LoadFromXml(strFile);

            Assert.Equal(tank, Assert.Single(loaded.tanksInfo));
            Assert.Equal(medium, Assert.Single(loaded.mediaInfo));
        }

        [Fact]
        public void aUserDatabaseOfThe5006IsReadAsMedia6()
        {
            // the tables the 5006 module's windows write, without a _Main table
            CTurboDataSet data = new CTurboDataSet();
            CTurboDataTable gas = new CTurboDataTable("Gas");
            foreach (string c in new[] { "ID", "Hersteller", "Gas", "Druck", "DichteGN", "DichteFL", "DichteGB", "DichteGL", "Mischdichte", "Media", "Info Feld" })
            {
                gas.addColumn(c);
            }
            gas.addRow(new[] { "1", "M", "AR", "1,5", "1.669", "1393.957", "0", "0", "0", "AR", "" });
            CTurboDataTable tank = new CTurboDataTable("Tank");
            foreach (string c in new[] { "Kennzeichen", "Winkel", "Radius_R", "Radius_rho", "Durchmesser", "Laenge", "Bodenform", "Zul_Fuellgrad(%)", "Media" })
            {
                tank.addColumn(c);
            }
            tank.addRow(new[] { "T1", "-1", "1.6", "0.308", "2", "7", "2", "95", "AR" });
            data.addTable(gas);
            data.addTable(tank);
            string strFile = Path.Combine(Path.GetTempPath(), "LevelMeterTests" + Guid.NewGuid().ToString("N") + ".xml");
            m_files.Add(strFile);
            data.saveXml(strFile);

            CUserDatabaseFile loaded = CUserDatabaseFile.LoadFromXml(strFile);

            Assert.Equal(1.5, Assert.Single(loaded.mediaInfo).operatingPressure);
            CUserDatabaseTankInfo tankInfo = Assert.Single(loaded.tanksInfo);
            Assert.Equal(EContainerType.BALL, tankInfo.containerType);
            Assert.Equal(EContainerBottomShape.BASKET_ARCH, tankInfo.bottomShape);
        }

        /// <summary>
        /// A file of the 5007 written before a column of the gas table was added loads, and the
        /// missing value stays unset.
        /// </summary>
        [Fact]
        public void aUserDatabaseWithoutAnOptionalColumnLoads()
        {
            CUserDatabaseFile file = new CUserDatabaseFile();
            file.addMediumInfo(new CUserDatabaseMediumInfo { gas = "N2", mediaId = "N2", manufacturer = "M", fluidDensity = 808, standardGasDensity = 1.25, ambientTemperature = 20 });
            string strFile = Path.Combine(Path.GetTempPath(), "LevelMeterTests" + Guid.NewGuid().ToString("N") + ".xml");
            m_files.Add(strFile);
            file.Save(strFile);
            CTurboDataSet data = CTurboDataSet.createFromFile(strFile);
            CTurboDataTable gas = data.getTable("Gas");
            CTurboDataTable older = new CTurboDataTable("Gas");
            List<int> kept = Enumerable.Range(0, gas.columnCount).Where(c => gas.getColumnName(c) != "Umgebungstemperatur").ToList();
            kept.ForEach(c => older.addColumn(gas.getColumnName(c)));
            older.addRow(kept.Select(c => gas.getItem(c, 0)).ToArray());
            data.addTable(older);
            data.saveXml(strFile);

            CUserDatabaseMediumInfo medium = Assert.Single(CUserDatabaseFile.LoadFromXml(strFile).mediaInfo);

            Assert.Equal(808, medium.fluidDensity);
            Assert.Null(medium.ambientTemperature);
        }
    }
}
