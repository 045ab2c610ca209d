// The generated FormatterParser (global namespace) calls the listener interface that stands in
// the Formatting namespace.
global using Formatting;
