/*
 * Loads node configuration for the selected components before the config control shows it. The
 * pre-load hook adjusts controls for a multi-selection, fills the GMT list and resets the GMT
 * offset label. The data hook builds one fixed list of node parameters, asks each selected node
 * record for those values, and returns the per-node values keyed by each component's physical
 * name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    /// <summary>
    /// 节点配置的构成部分
    /// </summary>
    public partial class ucNodeConfig : ucComponentConfigBase
    {
        /// <summary>
        /// Prepares the UI before data is read; it touches only controls and does no data access.
        /// </summary>
        protected override void OnUIBeforeGetData(Progress Progress, List<SolsaVelRecord> Components)
        {
            // Multi-selection controls change only when two or more components are selected; with
            // one or none, they keep their current state.
            if (Components.Count > 1)
            {
                EnableControlsAccordingToMultiFlag();
            }
            // The GMT list is filled before the offset label is reset, so a later display of the
            // GMT value can find its entry.
            FillGMTList();
            SetLabelStatus(lblGMTOffset, LabelStatus.Default);
        }
        /// <summary>
        /// Returns an object that is a dictionary from physical name to that node's parameter
        /// values; with an empty component list the dictionary is empty.
        /// </summary>
        protected override object OnGetData(Progress Progress, List<SolsaVelRecord> Components)
        {
            Dictionary<string, Dictionary<FENROBEX.Server.Common.Node.NodeParameter, object>> 返回结果 = new Dictionary<string, Dictionary<FENROBEX.Server.Common.Node.NodeParameter, object>>();
            // Every node is queried with the same list, so each inner dictionary comes from the
            // same set of requested parameters.
            List<FENROBEX.Server.Common.Node.NodeParameter> 读取字段列表 = new List<FENROBEX.Server.Common.Node.NodeParameter>();
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.SMS节点); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.执行计划组); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.GMT偏移); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.配置数据采集);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.测量值后处理);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.指标合格判定); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.小区数据精度); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.信令质量汇总数据精度); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数据采集卡阈值参数修改); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.接收原始测试数据); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.青鸟数据转储服务); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.使用集中式帧);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.使用专用线程发送集中式帧); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.红蜂基础采集周期);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.红蜂MCU1采集周期);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.红蜂MCU2采集周期); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.华睿专项功能采集周期);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.华睿全景功能采集周期); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.华睿网络类型采集周期); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.青鸟常规功能采集周期);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.青鸟专项功能采集周期); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.青鸟液晶数据采集周期); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.青鸟业务采集周期);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.青鸟覆盖数据采集周期); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g定位参数使用条件); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g完成呼叫释放超时); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g切换OnAT模式最长等待时间); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g切换OffAT模式最长等待时间); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g启用ADT1_4_2功能); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g启用GpsCorrectBsPolyLines功能); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g启用掉话是否小区搜索监控Ec_Io); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g启用GpsCorrectBsPoint功能); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g启用CMCCWirelessProtocol功能); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g完成结束接入上报超时); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.GPS电立网图标模式启用); 
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.青鸟详单偏移_以分钟计);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g彩振试听最大强度);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g彩铃试听最大强度);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g彩振试听最小强度);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g彩铃试听最小强度);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g完成短信发送超时);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g启用自动拨号功能);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g启用自动应答功能);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g完成短信接收超时);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g完成数据业务超时);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.数采g完成视频业务超时);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.华睿MCI鉴权Key);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.青鸟菜单显示模式);
            读取字段列表.Add(FENROBEX.Server.Common.Node.NodeParameter.青鸟测试场景识别配置);
            // Nodes are queried one after another, so the total wait can grow with the selection
            // size: for example, three slow nodes can take up to about 90 seconds.
            foreach (SolsaVelRecord item in Components)
            {
                SolsaVelNodeRecord RecordNode = item as SolsaVelNodeRecord;
                // The first component that is not a node record stops the loop and returns only
                // the nodes read before it; later components are never queried.
                if (RecordNode == null) return 返回结果;
                // Each query is given a 30-second timeout; what comes back for parameters that do
                // not arrive depends on GetNodeConfig.
                Dictionary<FENROBEX.Server.Common.Node.NodeParameter, Object> Record = RecordNode.GetNodeConfig(读取字段列表, TimeSpan.FromSeconds(30));
                // Add throws if two components share a physical name, so names must be unique
                // within one selection.
                返回结果.Add(item.PhysicalName, Record);
            }
            // The result is returned as a plain object; callers must cast it back to the nested
            // dictionary type.
            return 返回结果;
        }
    }
}
