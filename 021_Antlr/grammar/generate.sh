#!/bin/sh
# Regenerates src/Generated from the grammars with antlr-ng 1.0.10 (npm i antlr-ng@1.0.10 outside
# the repo; ANTLR_NG names its antlr-ng binary). Listener and visitor switches stay on because the
# contexts' EnterRule/ExitRule/Accept depend on them, but only the lexers and parsers are kept:
# the listener/visitor bases in src/ are the project's own.
set -e
cd "$(dirname "$0")"
ANTLR_NG="${ANTLR_NG:-antlr-ng}"
tmp=$(mktemp -d)
"$ANTLR_NG" -Dlanguage=CSharp -l -v -p Antlr -o "$tmp/el" EL.g4
"$ANTLR_NG" -Dlanguage=CSharp -l -v -o "$tmp/fm" Formatter.g4
mkdir -p ../src/Generated
cp "$tmp/el/ELParser.cs" "$tmp/el/ELLexer.cs" "$tmp/fm/FormatterParser.cs" "$tmp/fm/FormatterLexer.cs" ../src/Generated/
rm -rf "$tmp"
