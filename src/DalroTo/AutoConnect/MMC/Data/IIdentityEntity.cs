/*
 * Declares a string identifier that XML serialization writes as an ID element.
 */
namespace DalroTo.AutoConnect.MMC.Data
{
    using System.Xml.Serialization;

    public interface IIdentityEntity
    {
        [XmlElement("ID")]
        string Id { get; set; }
    }
}
