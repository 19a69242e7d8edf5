/*
 * The HTTP status codes 200, 201, 400 and 401 as named constants.
 */
namespace Geotropolis
{
    public class StatusCodes
    {
        public const int Ok = 200;
        public const int Created = 201;
        public const int BadRequest = 400;
        public const int Unauthorized = 401;
    }
}
