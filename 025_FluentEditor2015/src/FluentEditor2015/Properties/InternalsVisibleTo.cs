// The tests (tests/Editor.Tests) run what the editor's jobs call below WPF, internal classes among it.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Editor.Tests")]
