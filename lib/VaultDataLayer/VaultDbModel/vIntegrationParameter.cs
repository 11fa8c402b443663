/*
 * Entity Framework entity over the view vIntegrationParameter: one named string setting per task,
 * keyed by TaskId plus ParameterId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    [Table("vIntegrationParameter")]
    public class vIntegrationParameter
    {
        [Key, Column(Order = 0)]
        public int TaskId { get; set; }
        [Key, Column(Order = 1)]
        public int ParameterId { get; set; }
        public string ParamName { get; set; }
        public string ParamValue { get; set; }
    }
}
