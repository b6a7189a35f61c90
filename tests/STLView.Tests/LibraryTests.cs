/*
 * Checks three library pieces. ReportException hands an exception to subscribers of the static
 * ExceptionCaught event, and throws when there are none. ImplicitNullable fields survive an
 * XmlSerializer round trip, both set and empty. RedrawRequiredBroadcaster passes on a renderer's
 * redraw request only while that renderer is registered.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using MeldeRix.Graphics;
using MeldeRix.Util;
using Xunit;

namespace STLView.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void ExceptionHandlerPassesReportsToSubscribersAndThrowsWithoutOne()
        {
            Exception reported = new InvalidOperationException("broken");
            // With no subscriber, the reported exception comes back as the InnerException of a
            // thrown Exception; Assert.Throws<Exception> matches that exact type, so a subclass
            // would fail the test.
            Exception wrapped = Assert.Throws<Exception>(() => ExceptionHandler.ReportException(this, reported));
            Assert.Same(reported, wrapped.InnerException);

            Exception caught = null;
            ExceptionHandler.ExceptionCatchHandler handler = (sender, exc) => caught = exc;
            ExceptionHandler.ExceptionCaught += handler;
            try
            {
                ExceptionHandler.ReportException(this, reported);
            }
            finally
            {
                // ExceptionCaught is static, so the handler is removed in finally; if it stayed
                // subscribed, the no-subscriber throw checked above would stop happening in later
                // runs.
                ExceptionHandler.ExceptionCaught -= handler;
            }
            Assert.Same(reported, caught);

            // Goes through DebugWin's kernel32 call, which MeldeRix.dll.config maps to puts.
            ExceptionHandler.UnhandledException(this, (object)reported);
            // The second argument is typed object, so any value can be passed; this call only has
            // to return without throwing.
            ExceptionHandler.UnhandledException(this, (object)"not an exception");
        }

        /// <summary>
        /// XmlSerializer only handles public types and public members, so this nested class and its
        /// fields are public. The fields cover a double, a plain enum and a flags enum.
        /// </summary>
        public class Settings
        {
            public ImplicitNullable<double> Size;
            public ImplicitNullable<DayOfWeek> Day;
            public ImplicitNullable<AttributeTargets> Targets;
        }

        [Fact]
        public void ImplicitNullableSurvivesAnXmlRoundTrip()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            StringWriter text = new StringWriter();
            serializer.Serialize(text, new Settings { Size = 1.5, Day = DayOfWeek.Friday, Targets = AttributeTargets.Class | AttributeTargets.Method });

            // The double is written directly as the text of its own element, with '.' as the
            // decimal point.
            Assert.Contains("<Size>1.5</Size>", text.ToString());
            Settings back = (Settings)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.True(back.Size.HasValue);
            Assert.Equal(1.5, (double)back.Size);
            Assert.Equal(DayOfWeek.Friday, back.Day.Value);
            Assert.Equal(AttributeTargets.Class | AttributeTargets.Method, back.Targets.Value);
            Assert.True(back.Day.Equals(back.Day));
            // The Friday value converts to ImplicitNullable<DayOfWeek>, and Equals compares it by
            // value with the deserialized field.
            Assert.True(back.Day.Equals((ImplicitNullable<DayOfWeek>)DayOfWeek.Friday));

            // A field left empty reads back empty.
            text = new StringWriter();
            // Only Day is set, so Size and Targets are serialized in their default, empty state.
            serializer.Serialize(text, new Settings { Day = DayOfWeek.Friday });
            back = (Settings)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.False(back.Size.HasValue);
            Assert.False(back.Targets.HasValue);
            Assert.True(back.Size.Equals(new ImplicitNullable<double>()));
        }

        /// <summary>
        /// Request exists only to raise the protected OnRedrawRequired from outside the subclass.
        /// </summary>
        class CountingRenderer : Renderer
        {
            public void Request()
            {
                OnRedrawRequired();
            }
        }

        [Fact]
        public void BroadcasterForwardsRegisteredRenderersOnly()
        {
            RedrawRequiredBroadcaster broadcaster = new RedrawRequiredBroadcaster();
            CountingRenderer renderer = new CountingRenderer();
            int calls = 0;
            object lastSender = null;
            broadcaster.RedrawRequired += (sender, e) => { calls++; lastSender = sender; };

            // Of the three requests, only the middle one happens while the renderer is registered,
            // so the handler runs once. The event's sender is the broadcaster, not the renderer.
            renderer.Request();
            broadcaster.Register(renderer);
            renderer.Request();
            broadcaster.Unregister(renderer);
            renderer.Request();

            Assert.Equal(1, calls);
            Assert.Same(broadcaster, lastSender);
        }
    }
}
