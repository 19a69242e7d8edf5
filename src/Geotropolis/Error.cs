/*
 * Error payload shown by ErrorHandler and decoded from server JSON.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Geotropolis
{
    public class Error
    {
        public string message;
        public string title;
        public int code;
    }
}
