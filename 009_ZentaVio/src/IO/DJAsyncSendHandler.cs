/*
 * Delegate receiving a sender, a transferred count and a token object.
 */
namespace ZentaVio.IO
{
    public delegate void MELVINIXAsyncSendHandler(object sender, int transferred,object token);
}
