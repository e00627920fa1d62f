/*
 * A communication database typed on the pen's logging command class.
 */
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.MemopenAddOn;

public class CMempenLoggingDatabase : CCommunicationDatabase<CMempenLoggingDatabaseCommand, CMempenLoggingDatabaseCommand> {
}
