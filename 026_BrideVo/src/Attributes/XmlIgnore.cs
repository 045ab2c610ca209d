using System;

namespace BrideVo.Attributes
{
    /// <summary>
    /// 当其他程序序列化一个类时，如果有加这个标记的属性时，就跳过这个属性<br/>
    /// When other programs serialize a class,<br/>
    /// if there is an attribute with this tag added,<br/>
    /// skip this attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class XmlIgnore : Attribute
    {

    }
}
