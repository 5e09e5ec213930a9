#!/usr/bin/env bash
# Machine setup for building LostBitsAndroid/Content/Content.mgcb with MonoGame's mgcb 3.8.3
# on Debian (x86_64 or arm64). Run after the apt packages are installed:
#   libfreeimage-dev libfreetype-dev fontconfig fonts-dejavu-core libassimp5 ffmpeg
# - Models: the libassimp.so bundled with the tool needs glibc 2.38; Debian's libassimp5 is linked
#   into the tool folder instead.
# - Sounds: the tool runs mgcb-ffmpeg and mgcb-ffprobe; Debian's ffmpeg is linked under those names.
set -euo pipefail

root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
packages="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
tools="$packages/monogame.content.builder.task/3.8.3/build/dotnet-tools"

# The build installs the tool here itself; doing it now lets the library link go in first.
if [ ! -x "$tools/mgcb" ]; then
    dotnet restore "$root/LostBitsAndroid/LostBitsAndroid.csproj"
    mkdir -p "$tools"
    (cd "$tools" && dotnet tool install dotnet-mgcb --version 3.8.3 --tool-path .)
fi

# awk reads the whole list: leaving early can stop ldconfig with SIGPIPE, which pipefail turns into a failure.
assimp="$(/sbin/ldconfig -p | awk '/libassimp\.so\.5 / && !found {print $NF; found = 1}')"
for dir in "$tools"/.store/dotnet-mgcb/3.8.3/dotnet-mgcb/3.8.3/tools/*/any; do
    ln -sf "$assimp" "$dir/libassimp.so"
done

ln -sf "$(command -v ffmpeg)" /usr/local/bin/mgcb-ffmpeg
ln -sf "$(command -v ffprobe)" /usr/local/bin/mgcb-ffprobe
