/*
 * Background images for a tourney table, where None is 0 and the twelve zodiac tables follow with
 * implicit values 1 to 12 in listed order.
 */
#pragma warning disable
namespace Weltador.Common
{

    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TourneyTableBackgroundImageType
    {
        None = 0,
        /// <summary>
        /// Values come from position, so reordering these entries changes what stored or serialized
        /// numbers mean.
        /// </summary>
        ChinesezodiacMouseTable,
        ChinesezodiacCowTable,
        ChinesezodiacTigerTable,
        ChinesezodiacRabbitTable,
        ChinesezodiacDragonTable,
        ChinesezodiacSnakeTable,
        ChinesezodiacHorseTable,
        ChinesezodiacSheepTable,
        ChinesezodiacMonkeyTable,
        ChinesezodiacChickenTable,
        ChinesezodiacDogTable,
        ChinesezodiacPigTable,
    }

}
