#!/usr/bin/env bash
# Build step of CYNOVIA.csproj, in place of Xamarin's: Debian's aapt reads Resources/ and the manifest and writes
# R.txt; this turns it into CYNOVIA.Resource with Xamarin's nested class names. aapt wants lower-case file names,
# so it runs on a lower-cased copy, and each field of a file takes the case of its file, as Xamarin does.
set -euo pipefail
project=$1
out=$2
work="$out/aapt"
rm -rf "$work"
mkdir -p "$work/res" "$work/gen"
cd "$project/Resources"
declare -A case_of
while IFS= read -r file; do
	lower=$(echo "$file" | tr 'A-Z' 'a-z')
	base=$(basename "$file"); base=${base%%.*}
	case_of[$(echo "$base" | tr 'A-Z' 'a-z')]=$base
	mkdir -p "$work/res/$(dirname "$lower")"
	if [[ $file == *.xml ]]; then
		sed -E 's#@(layout|drawable|mipmap)/([A-Za-z0-9_]+)#@\1/\L\2#g' "$file" > "$work/res/$lower"
	else
		cp "$file" "$work/res/$lower"
	fi
done < <(find . -type f | sed 's#^\./##')
aapt package -f -M "$project/Properties/AndroidManifest.xml" -S "$work/res" \
	-I /usr/share/android-framework-res/framework-res.apk -J "$work/gen" --output-text-symbols "$work" >&2
{
	echo "// Generated from Resources/ by GenerateResource.sh; not committed."
	echo "namespace CYNOVIA"
	echo "{"
	echo "	public partial class Resource"
	echo "	{"
	current=""
	while read -r kind type name value; do
		[ "$kind" = "int" ] || continue
		class=$(echo "${type:0:1}" | tr 'a-z' 'A-Z')${type:1}
		[ "$class" = "Attr" ] && class=Attribute
		[ "$class" = "Anim" ] && class=Animation
		if [ "$class" != "$current" ]; then
			[ -n "$current" ] && echo "		}"
			echo "		public partial class $class"
			echo "		{"
			current=$class
		fi
		case $type in layout|drawable|mipmap|xml) name=${case_of[$name]:-$name} ;; esac
		echo "			public const int $name = $((value));"
	done < <(sort -k2,2 -s "$work/R.txt")
	[ -n "$current" ] && echo "		}"
	echo "	}"
	echo "}"
} > "$out/Resource.designer.cs"
