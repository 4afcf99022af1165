#!/usr/bin/env bash
# Builds ECDLL, the kernel32 stand-in and both samples, then checks each job's output line.
cd "$(dirname "$0")/.." || exit 2
set -e
dotnet build src -o bin -nologo -v q
dotnet build tests/Sample -o bin -nologo -v q
gcc -shared -fPIC -o bin/libkernel32.so stubs/kernel32.c -ldl
gcc -shared -fPIC -o bin/libsample.so tests/sample.c
set +e

passed=0 failed=0
check() { # check NAME EXPECTED_TEXT ECDLL_ARGS...
    local name=$1 want got
    want=$(printf '%s' "$2" | od -An -tx1 -v | tr -d ' \n')
    shift 2
    got=$(LD_PRELOAD=$PWD/bin/libkernel32.so mono bin/ECDLL.exe "$@" 2>&1)
    if [ "$got" = "$want" ]; then
        passed=$((passed + 1))
    else
        failed=$((failed + 1))
        echo "FAIL $name: want $want, got $got"
    fi
}

check "native export" 42 bin/libsample.so - answer
check "native export with arguments" 23 bin/libsample.so - add 20 3
check "managed method" "你好 a, b c (2)" bin/Sample.dll Sample.Greeter Greet a "b c"
check "library not loaded" "无法加载 DLL: bin/none.so" bin/none.so - answer
check "type not found" "'Sample.None' 没有在路径: bin/Sample.dll 找到这个类库" bin/Sample.dll Sample.None Greet
check "method not found" "方法 'None'没有在类 'Sample.Greeter' 里面" bin/Sample.dll Sample.Greeter None
check "method throws" "fail" bin/Sample.dll Sample.Greeter Fail

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
