using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.ServiceModel.Description;
using FENROBEX.Client.Communication.FENROBEX.Proxy;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.CommonUI.Data;
using System.Threading.Tasks;

namespace FENROBEX.Client.Communication.FENROBEX.Install {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="Install", ConfigurationName="FENROBEX.Install.IInstallServer")]
    public interface IInstallServer
    {
        [OperationContract(Action = "Install/IInstallServer/Install", ReplyAction = "Install/IInstallServer/InstallResponse")]
        uint Install(string installPath);

        [OperationContractAttribute(Action = "Install/IInstallServer/Install", ReplyAction = "Install/IInstallServer/InstallResponse")]
        System.Threading.Tasks.Task<uint> InstallAsync(string installPath);
    }

}
