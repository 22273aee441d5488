/*
 * Represents the dinf container box, adding nothing to Box but its box type.
 */
namespace GarriTor.MP4Toolkit
{
    public class DataInformationBox : Box
    {
        public DataInformationBox(Box box)
            : base(box)
        {
        }
        public DataInformationBox() :
            base(BoxType.dinf)
        {
        }
    }
}
