/*
 * Carries the failing exception and the SQL text InsertForOracle built for it.
 */
using System;
namespace NXAuditLogsMigration.Common
{
    public class NXAuthLogException : Exception
    {
        public Exception ErrException { get; set; }
        public string ErrSql { get; set; }
        public NXAuthLogException() { }
    }
}
