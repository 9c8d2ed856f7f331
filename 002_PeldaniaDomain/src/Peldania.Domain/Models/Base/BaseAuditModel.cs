/*
 * Carries an id, an optional UTC timestamp and the name of the last updater.
 */
using System;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseAuditModel
    {
        public int Id { get; set; }
        public DateTime? TimestampUtc { get; set; }
        public string UpdatedBy { get; set; }
    }
}
