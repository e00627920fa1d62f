/*
 * Command placeholder for the pen logging database. It reports zero size, parse ignores its rows,
 * and the table and binary serialization methods throw NotSupportedException.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommunicationDatabase;
using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.MemopenAddOn;

public class CMempenLoggingDatabaseCommand : IReadWriteCommand<CMempenLoggingDatabaseCommand, CMempenLoggingDatabaseCommand> {
   /// <summary>
   /// Each command contributes no bytes.
   /// </summary>
   public int size => 0;
   /// <summary>
   /// Parsing is a no-op, so parameters built from a command table get no command data.
   /// </summary>
   public void parse(TurboDataSet.CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<CMempenLoggingDatabaseCommand, CMempenLoggingDatabaseCommand>> a_parameterDict) { }

   public void addTableColumns(TurboDataSet.CTurboDataTable a_commandTable) {
      // Exporting table columns or rows, and saving or loading binary data, all throw
      // NotSupportedException.
      throw new System.NotSupportedException();
   }//addTableColumns

   public void setTableRowItems(TurboDataSet.CTurboDataTable a_commandTable, int a_nRow) {
      throw new System.NotSupportedException();
   }//setTableRowItems

   public void saveCommandBinary(BinaryWriter a_binaryWriter) {
      throw new System.NotSupportedException();
   }//saveCommandBinary

   public void loadCommandBinary(BinaryReader a_binaryReader, Dictionary<string, CParameter<CMempenLoggingDatabaseCommand, CMempenLoggingDatabaseCommand>> a_parameterDict) {
      throw new System.NotSupportedException();
   }//loadCommandBinary
}
