using Microsoft.VisualStudio.TestTools.UnitTesting;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;


namespace AutoTestAddOnV2Tests
{
    [TestClass]
    public class LanguageTests
    {
        [TestMethod]
        public void LanguageTests_CheckAllELanguageKeys()
        {
            var turboDataSet = new CTurboDataSet();
            var HomePath = Environment.CurrentDirectory;
            // The path goes three levels up from the working directory, which assumes the tests
            // run from the build output folder inside the project.
            turboDataSet.readXml(Path.Combine(HomePath, @"../../../Languages/AutoTestAddOnV2Languages.xml")); 

            // Every ELogLanguageKeys name must appear as an ID in the Strings table of the
            // language file.
            var languageKey_allConstants = ((ELogLanguageKeys[])Enum.GetValues(typeof(ELogLanguageKeys)))
                .ToList()
                .Select(x => x.ToString());

            var table = turboDataSet.getTable("Strings");
            Assert.IsTrue(table.containsColumn("ID"));
            var languageKeys_inXml = new List<string>(table.getRowCount());
            for (int i = 0; i < table.getRowCount(); i++)
            {
                languageKeys_inXml.Add(table.getItem("ID", i));
            }
            var notFoundLanguageTranslations = new List<string>();
            foreach (var item in languageKey_allConstants)
            {
                if (!languageKeys_inXml.Contains(item)) // WICHTIG: Sollte hier ein Fehler auftreten prüfen ob im Online-Translator (XTrans) der Wert bereits vorliegt. Falls die Übersetzung noch nicht commited ist kann der Porject-Owner mit "search all" auf XTrans alle noch nicht comitteten Values suchen.
                {
                    notFoundLanguageTranslations.Add(item);
                }
            }
            if(notFoundLanguageTranslations.Count > 0)
            {
                // All missing keys are collected first so that one failure lists them all.
                throw new Exception($"{String.Join(",",notFoundLanguageTranslations)} not found in translations");
            }

        }
    }
}
