extern alias Trovis5576;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using TrovisDllGemeinsameKlassen;
using _55xx;
using Xunit;
using CConfiguration_260 = Trovis5576::IXRIRIO.Trovis5576_TV4.CConfiguration_260;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 5576 module: its complete controller image (parameter 9999) is made from
    /// its tree through its own SPP table (KTSPP5576.xml) and firmware library.
    /// </summary>
    public class Trovis5576Tests
    {
        [Fact]
        public void theCompleteImageOfParameter9999CarriesThe5576AndItsTree()
        {
            string strModuleDirectory = Path.Combine(AppContext.BaseDirectory, "Modules", "Controller", "Trovis5576");
            CBaseDatabase database = new CBaseDatabase();
            database.loadDatabase(Path.Combine(strModuleDirectory, "Trovis5576.xml"));
            database.setAdditionalValue("ModuleDirectory", database.moduleDirectory);
            database.getParameter(2).Value = "250";
            database.getParameter(100).Value = "40";
            CConfiguration_260.m_dbSPPTabelle = CommonFunctions.SPPDictionaryErzeugen(strModuleDirectory, "5576", "260");

            CConfiguration_260.ErzeugeKomplettesAbbildFuerID9999(database.currentParameterTable.parameters.Values.Cast<ITreeItem>().ToList());

            byte[] stored = ByteArrayUtils.FromHexString(database.getParameter(9999).Value);
            Assert.Equal(5576, ByteArrayUtils.getUshort(stored, 0));
            Assert.Equal(250, ByteArrayUtils.getUshort(stored, 2));
            byte[] image = AppDatenaustausch.GetAbbildFromCompressedString(database.getParameter(9999).Value);
            Assert.Equal(40 + 30, image[800]);
            Assert.Equal(250, BitConverter.ToUInt16(image, 1578));
        }
    }
}
