/*
 * Numbers read failures as consecutive negative codes from -3400 to -3404, one for each element
 * being read.
 */
namespace Ralvenia.Common.Core.Serialization
{
    public enum SerializationErrorCodes
    {
        HeaderReadFailure = -3400,
        PartitionNameReadFailure = -3401,
        PropertyNameReadFailure = -3402,
        PropertyAttributeCountReadFailure = -3403,
        PropertyValueReadFailure = -3404,
    }
}
