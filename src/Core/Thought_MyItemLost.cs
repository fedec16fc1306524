/*
 * A memory thought whose label carries the stolen item's name. ResolveBatch sets itemName to a
 * generic text, and LabelCap inserts it at {0} in the current stage label.
 */
using Verse;
using RimWorld;

namespace StealMod.Core
{
    /// <summary>
    /// 自定义负面心情 - “我的物品被偷”
    /// 纯社会压力，无其他负面效果
    /// </summary>
    public class Thought_MyItemLost : Thought_Memory
    {
        /// <summary>
        /// 被偷物品名称（动态插入文本）
        /// </summary>
        public string itemName;
        
        /// <summary>
        /// 获取当前情绪的显示标签
        /// 支持 {0} 占位符插入物品名
        /// </summary>
        public override string LabelCap
        {
            get
            {
                string label = CurStage.label;
                // Without itemName, the stage label is shown as written, with any {0} left in
                // place.
                if (!itemName.NullOrEmpty())
                    return string.Format(label, itemName).CapitalizeFirst();
                return label.CapitalizeFirst();
            }
        }
    }
}
