/*
 * Holds one flag; unlike its neighbours, it does not implement ISellaroToAppMessage.
 */
namespace BelvoTia.Messages
{

    public class IsAppBarredMessage 
    {
        public bool IsAppBarred { get; set; }
    }
}
