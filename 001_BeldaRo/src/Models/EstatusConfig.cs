using System.Collections.Generic;

namespace BeldaRo.Models
{
    /// <summary>
    /// The known transfer statuses; a new instance is filled with them.
    /// </summary>
    public class EstatusConfig
    {
        public List<EstatusItem> Estatus { get; } = new List<EstatusItem>
        {
            new EstatusItem { WebAgentStatus = 1, WebAgentWireStatusDesc = "Waiting for payment", WebAgentWireStatusDescES = "Esperando pago", Icon = "ic_status_process", Color = "#F5A623" },
            new EstatusItem { WebAgentStatus = 2, WebAgentWireStatusDesc = "Ready to be paid", WebAgentWireStatusDescES = "Listo para pagarse", Icon = "ic_status_available", Color = "#2E7D32" },
            new EstatusItem { WebAgentStatus = 3, WebAgentWireStatusDesc = "On hold", WebAgentWireStatusDescES = "En espera", Icon = "ic_status_hold", Color = "#F5A623", IsOnHold = true },
            new EstatusItem { WebAgentStatus = 4, WebAgentWireStatusDesc = "Cancelled", WebAgentWireStatusDescES = "Cancelado", Icon = "ic_status_cancelled", Color = "#B00020", IsCancellable = true },
        };
    }

    /// <summary>
    /// Display rules of one status; the descriptions are matched inside the server's status text.
    /// </summary>
    public class EstatusItem
    {
        public int WebAgentStatus { get; set; }
        public string WebAgentWireStatusDesc { get; set; }
        public string WebAgentWireStatusDescES { get; set; }
        public string Icon { get; set; }
        public string Color { get; set; }
        public bool IsCancellable { get; set; }
        public bool IsOnHold { get; set; }
    }
}
