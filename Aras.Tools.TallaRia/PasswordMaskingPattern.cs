/*
 * Replaces password property values in string log messages with "******" before normal pattern
 * formatting, taking the values from the ManagersContainer stored in the logger repository's
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Models;
using log4net.Layout;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Core;
using log4net.Appender;
using La = log4net.Layout;

namespace Aras.Tools.TallaRia
{
	public class PasswordMaskingPattern : PatternLayout
	{
		public override void Format(TextWriter writer, LoggingEvent loggingEvent)
		{
			ManagersContainer managersContainer = loggingEvent.Repository.Properties["ManagersContainer"] as ManagersContainer; 
            if (loggingEvent.MessageObject is string && managersContainer != null && managersContainer.PackageConfigWrapper != null)
            {
				// Longest passwords are replaced first: with "abc" and "abcdef", replacing "abc"
				// first would leave "******def" behind.
				IEnumerable<string> passwordList = managersContainer.PackageConfigWrapper.
					PropertyConfigDictionary.Values.
					Where(x => x.TypeProperty == TypeProperty.Password && !string.IsNullOrEmpty(x.Value)).Select(x => x.Value).
					OrderByDescending(x => x.Length);

                var message = loggingEvent.RenderedMessage;
                foreach (var password in passwordList)
                {
                    message = message.Replace(password, "******");
                }

                // The message is swapped by building a new LoggingEvent from the old event's data;
                // non-string messages pass through unchanged.
                LoggingEventData loggingEventData = loggingEvent.GetLoggingEventData();
                loggingEventData.Message = message;
                loggingEvent = new LoggingEvent(loggingEventData);
            }
            base.Format(writer, loggingEvent);
        }
	}
}
