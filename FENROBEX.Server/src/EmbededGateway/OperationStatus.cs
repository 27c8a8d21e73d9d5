/*
 * Carries a status code and a description as the IOperationStatus result of gateway calls; the
 * code is fixed at construction, but the description stays writable.
 */
using System;
using FENROBEX.AddOn.HostView;

namespace FENROBEX.Server.EmbededGateway
{
    public class OperationStatus : IOperationStatus
    {
        public OperationStatus(StatusCode code, string desc)
        {
            StatusCode = code;
            StatusDescription = desc;
        }

        public StatusCode StatusCode { get; private set; }

        public string StatusDescription { get; set; }

        /// <summary>
        /// Builds a new instance on each read, so one caller changing StatusDescription cannot
        /// affect another.
        /// </summary>
        public static OperationStatus SuccessfullStatus
        {
            get
            {
                return new OperationStatus(StatusCode.Successful, String.Empty);
            }
        }
    }
}
