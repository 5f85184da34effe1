/*
 * An empty class with only a parameterless constructor.
 */
namespace Prironor.calnoNo.WindowsPhone.Tools
{
    public class DataCollection
    {
        public DataCollection()
        {

        }
    }
}
