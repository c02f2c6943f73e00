/*
 * A message request that can check a received response against itself.
 */
namespace JallaDex.Message
{
    public interface IJalmenexMessageRequest : IJalmenexMessage
    {
        void ValidateResponse(IJalmenexMessage response);
    }
}
