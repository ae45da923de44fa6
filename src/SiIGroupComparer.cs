/*
 * Compares two group items at a level; the nullable result allows no answer.
 */
namespace FenraNo
{
    public interface SiIGroupComparer
    {
        int? CompareGroupItems(object x, object y, int level);
    }

}
