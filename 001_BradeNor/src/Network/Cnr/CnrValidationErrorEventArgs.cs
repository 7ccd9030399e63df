/*
 * Event data for a failed validation: the rule that failed, an optional action, the original data
 * text and an IgnoreError flag. Rule and Action are fixed by the constructor, while handlers can
 * change Data and IgnoreError. Every constructor starts IgnoreError at false and leaves any
 * argument it isn't given null.
 */
using System;

namespace BradeNor.Network.Cnr
{
	public class CnrValidationErrorEventArgs : EventArgs
	{
		private CnrValidationRuleBase    _rule;
		private CnrValidationActionBase  _action;
		private String                   _data;
		private bool                     _ignoreError;

        public CnrValidationErrorEventArgs()
            : base()
        {
            _data        = null;
            _rule        = null;
            _action      = null;
            _ignoreError = false;
        }

        public CnrValidationErrorEventArgs(CnrValidationRuleBase rule)
            : base()
        {
            _data        = null;
            _rule        = rule;
            _action      = null;
            _ignoreError = false;
        }

        public CnrValidationErrorEventArgs(CnrValidationRuleBase rule, String originalData)
            : base()
        {
            _data        = originalData;
            _rule        = rule;
            _action      = null;
            _ignoreError = false;
        }

        /// <summary>
        /// The action comes before the rule here, the reverse of the order in which the shorter
        /// constructors add their arguments.
        /// </summary>
        public CnrValidationErrorEventArgs(CnrValidationActionBase action, CnrValidationRuleBase rule)
            : base()
        {
            _data        = null;
            _rule        = rule;
            _action      = action;
            _ignoreError = false;
        }

        public CnrValidationErrorEventArgs(CnrValidationActionBase action, CnrValidationRuleBase rule, String originalData)
            : base()
        {
            _data        = originalData;
            _rule        = rule;
            _action      = action;
            _ignoreError = false;
        }

        /// <summary>
        /// Only drops the three references; it releases nothing else.
        /// </summary>
        ~CnrValidationErrorEventArgs()
        {
            _rule   = null;
            _data   = null;
			_action = null;
        }

		public CnrValidationRuleBase Rule
		{
			get { return _rule; }
		}

		public CnrValidationActionBase Action
		{
			get { return _action; }
		}

	    public String Data
	    {
		    get { return _data; }
		    set { _data = value; }
	    }

	    public bool IgnoreError
	    {
		    get { return _ignoreError; }
		    set { _ignoreError = value; }
        }
	}
}
