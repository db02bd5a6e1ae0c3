/*
 * Defines an exception that keeps the rejected expression text next to its message, so handlers
 * can report which input failed.
 */
using System;

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript
{
    public class InvalidExpressionException : Exception
    {
        private string expression;
        public string Expression { get => expression; set => expression = value; }
        /// <summary>
        /// The message goes to the base Exception, and the expression is stored as given, even if
        /// null.
        /// </summary>
        public InvalidExpressionException(string message, string expression) : base(message)
        {
            Expression = expression;
        }
    }        
}
